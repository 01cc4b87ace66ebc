<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<%-- Stand-in page of the Add and Update Bank Account applets (Welririx.Resources). --%>
<html>
<body>
<form id="frmBankAccount" runat="server">
<p>Contact <wx:DropDownBox ID="ddbIdentity" runat="server" /></p>
<p>Bank <wx:EditBox ID="ebBank" runat="server" ComponentID="Bank" Property="Bank" Required="true" /></p>
<p>Type <wx:DropDownBox ID="ddbType" runat="server" ComponentID="Bank" Property="BankAccountType" /></p>
<p>Account number <wx:EditBox ID="ebAccountNumber" runat="server" ComponentID="Bank" Property="BankAccountNumber" Required="true" /></p>
<p>Routing number <wx:EditBox ID="ebRoutingNumber" runat="server" ComponentID="Bank" Property="BankRoutingNumber" Required="true" /></p>
<p>Address <wx:EditBox ID="ebAddress" runat="server" ComponentID="Bank" Property="BankAddress" /></p>
<p>City <wx:EditBox ID="ebCity" runat="server" ComponentID="Bank" Property="BankCity" />
State <wx:EditBox ID="ebState" runat="server" ComponentID="Bank" Property="BankState" />
ZIP <wx:EditBox ID="ebZIP" runat="server" ComponentID="Bank" Property="BankZIP" /></p>
<p>Transmit date <wx:EditBox ID="ebTransmitDate" runat="server" DataType="Date" ComponentID="Bank" Property="DirectDebitTransmitDate" /></p>
<p>Effective date <wx:EditBox ID="ebBankEffectiveDate" runat="server" DataType="Date" ComponentID="Bank" Property="EffectiveDate" /></p>
<p>Expire date <wx:EditBox ID="ebBankExpireDate" runat="server" DataType="Date" ComponentID="Bank" Property="ExpireDate" /></p>
<wx:Button ID="btnSave" runat="server" Text="Save" RuleId="OnClickSave" />
<wx:Button ID="btnClose" runat="server" Text="Close" RuleId="OnClickClose" />
</form>
</body>
</html>

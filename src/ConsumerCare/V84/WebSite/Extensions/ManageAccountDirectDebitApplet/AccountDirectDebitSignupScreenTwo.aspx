<%@ Page Language="C#" Inherits="Welririx.Billing.AccountDirectDebitSignupScreenTwo" %>
<html>
<body>
<form id="frmAddBankAccount" runat="server">
<wx:UserControlContainer ID="uccMain" runat="server" />
<wx:UserControlContainer ID="uccAccountDirectDebitFields" runat="server" />
<wx:NavigationBar ID="navSignupTwo" runat="server">
<wx:Button ID="btnPrev" runat="server" Text="Previous" RuleId="OnClickPrevious" />
<wx:Button ID="btnSave" runat="server" Text="Save" RuleId="OnClickSave" />
<wx:Button ID="btnClose" runat="server" Text="Close" RuleId="OnClickClose" />
</wx:NavigationBar>
</form>
</body>
</html>

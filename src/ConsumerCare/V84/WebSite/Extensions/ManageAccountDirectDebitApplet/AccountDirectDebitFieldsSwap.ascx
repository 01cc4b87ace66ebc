<%@ Control Language="C#" Inherits="Welririx.Billing.AccountDirectDebitFieldsSwap" %>
<wx:GroupArea ID="gaBankingFields" runat="server">
<p>Direct Debit cycle
<wx:DropDownBox ID="ddbDDCycle" runat="server" RuleId="OnSelectDDCycle" ComponentID="AccountDirectDebit" Property="DirectDebitCycle" />
<wx:EditBox ID="ebCycleDescription" runat="server" Width="300" /></p>
<p>Transmit date <wx:EditBox ID="ebTransmit" runat="server" DataType="Date" Required="true" ComponentID="AccountDirectDebit" Property="TransmitDate" /></p>
<p>Effective date <wx:EditBox ID="ebEffectiveDate" runat="server" DataType="Date" Required="true" ComponentID="AccountDirectDebit" Property="EffectiveDate" /></p>
<p>Expire date <wx:EditBox ID="ebDirectDebitExpireDate" runat="server" DataType="Date" ComponentID="AccountDirectDebit" Property="ExpireDate" /></p>
<p>Expire reason <wx:EditBox ID="ebExpireReason" runat="server" ComponentID="AccountDirectDebit" Property="ExpireReason" /></p>
<p><wx:CheckBox ID="includeDonation" runat="server" Text="Include a donation" RuleId="OnIncludeDonationCheckChange" ComponentID="AccountDirectDebit" Property="IncludeDonation" />
<wx:EditBox ID="donationAmount" runat="server" DataType="Decimal" Enabled="false" ComponentID="AccountDirectDebit" Property="DonationAmount" /></p>
</wx:GroupArea>

<%@ Page Language="C#" Inherits="Welririx.Billing.AccountDirectDebitSignupScreenOne" %>
<html>
<body>
<form id="frmSignupOne" runat="server">
<wx:UserControlContainer ID="uccMain" runat="server" />
<wx:NavigationBar ID="navSignupOne" runat="server">
<wx:Button ID="btnNext" runat="server" Text="Next" RuleId="OnClickNext" />
<wx:Button ID="btnClose" runat="server" Text="Close" RuleId="OnClickClose" />
</wx:NavigationBar>
</form>
</body>
</html>

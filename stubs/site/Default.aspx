<%@ Page Language="C#" Inherits="Welririx.UI.Web.Launcher" %>
<%-- Stand-in for the product's account screen: opens a Direct Debit applet for an account. --%>
<html>
<head><title>Account</title></head>
<body>
<h1>Account</h1>
<%= MessageHtml %>
<form method="post" action="Default.aspx">
Account key <input name="account" value="1001" />
<select name="applet">
<option value="Welririx.Billing.AccountDirectDebitSignupApplet">Sign up for Direct Debit</option>
<option value="Welririx.Billing.AccountDirectDebitUpdateApplet">View or update Direct Debit</option>
</select>
<input type="submit" value="Open" />
</form>
</body>
</html>

<%@ Control Language="C#" Inherits="Welririx.Billing.AccountContacts" %>
<wx:GroupArea ID="gaMain" runat="server" />

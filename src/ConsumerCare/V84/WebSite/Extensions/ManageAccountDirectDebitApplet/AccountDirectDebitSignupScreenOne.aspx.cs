namespace Welririx.Billing
{
	using System;

	using Welririx.UI.Web.Controls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	/// This page is the signup screen for the Direct Debit process
	/// It's first screen will be the account contacts, where the payer contact will
	/// be selected
	/// </summary>
	public class AccountDirectDebitSignupScreenOne : Page
	{
        /// <summary>
        /// ASP.NET fills these fields from controls with matching IDs; a renamed field stays null.
        /// </summary>
        protected HtmlForm frmSignupOne;
		protected UserControlContainer uccMain;
		protected NavigationBar navSignupOne;
		protected void Page_Load(object sender, EventArgs e)
		{
		}
	}
}

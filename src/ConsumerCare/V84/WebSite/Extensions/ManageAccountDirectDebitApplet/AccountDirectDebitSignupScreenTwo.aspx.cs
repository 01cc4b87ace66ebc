namespace Welririx.Billing
{
	using System;

	using Welririx.UI.Web.Controls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	/// This is the Signup screen for the Direct Debit process.
	/// User can add the bank account information of selected contact here.
	/// </summary>
	public class AccountDirectDebitSignupScreenTwo : Page
	{
        /// <summary>
        /// Each field is filled by ASP.NET from the control sharing its ID; mismatched names stay
        /// null.
        /// </summary>
        protected HtmlForm frmAddBankAccount;
		protected UserControlContainer uccMain;
		protected UserControlContainer uccAccountDirectDebitFields;
		protected NavigationBar navSignupTwo;

		protected void Page_Load(object sender, EventArgs e)
		{
		}
	}
}

namespace Welririx.Billing
{
	using System;

	using Welririx.UI.Web.Controls;

	/// <summary>
	/// This class displays the list of account contacts to identify the contact to be used for the Direct Debit process.
	/// </summary>
	public class AccountContacts : System.Web.UI.UserControl
	{
		/// <summary>
		/// ASP.NET binds this field to the control with the same ID.
		/// </summary>
		protected GroupArea gaMain;
        protected void Page_Load(object sender, EventArgs e)
		{
		}
	}
}

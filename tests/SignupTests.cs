/*
 * NUnit tests that drive the Direct Debit signup applet through the launcher, as a user would, and
 * check both the returned HTML and the rows it writes. SiteTest's SetUp gives each test a new
 * Browser and resets the sample rows, so a test may delete rights, setup rows or switches without
 * affecting the next one. Every test starts with Browser.Open, because Raise reads the last page's
 * HTML and posts back to the URL of the last response. OpenScreenTwo opens account 1001, picks a
 * bank by radio and presses Next.
 */
using System;
using NUnit.Framework;

namespace Welririx.Tests
{
	/// <summary>
	/// The jobs of AccountDirectDebitSignupApplet, run from the launcher as a user runs them.
	/// </summary>
	[TestFixture]
	public class SignupTests : SiteTest
	{
		/// <summary>
		/// Browser.Open prefixes this with "Welririx.Billing.".
		/// </summary>
		private const string m_Applet = "AccountDirectDebitSignupApplet";

		/// <summary>
		/// Raise matches a source by its ending, so "rdBank_22" picks the radio for bank key 22,
		/// and Form posts it as its group's value; then Next returns the second screen's HTML.
		/// </summary>
		private string OpenScreenTwo(string p_Bank)
		{
			Browser.Open(m_Applet, 1001);
			Browser.Raise("OnSelectBankingInfoButton", p_Bank);
			return Browser.Raise("OnClickNext", "btnNext");
		}

		[Test]
		public void OpenListsContactsAndTheirBanks()
		{
			string html = Browser.Open(m_Applet, 1001);

			Assert.That(html, Does.Contain("<h1>Direct Debit Signup</h1>"));
			Assert.That(html, Does.Contain("Smith, John - ID ending 1234").And.Contain("Smith, Jane - ID ending 5678"));
			Assert.That(html, Does.Contain("First Bank Checking# ********6789").And.Contain("Credit Union Savings# ********987"));
			// Both bank links appear because Reset grants rights 35582 and 35583.
			Assert.That(html, Does.Contain("lblUpdateBankAccount").And.Contain("lblAddBankAccount"));
		}

		[Test]
		public void BankLinksNeedTheirRights()
		{
			// Right 29280 stays, so the page still opens; Reset's INSERT OR IGNORE puts the
			// deleted rights back for the next test.
			Db.Execute("DELETE FROM UserRight WHERE AccessID IN (35582, 35583)");

			Assert.That(Browser.Open(m_Applet, 1001), Does.Contain("rdBank_21").And.Not.Contain("lblUpdateBankAccount").And.Not.Contain("lblAddBankAccount"));
		}

		[Test]
		public void OpenWithoutTheRightRefusesAndCancels()
		{
			Db.Execute("DELETE FROM UserRight WHERE AccessID = 29280");

			// The refusal message goes to the launcher, which shows the close value from its
			// "closed" query string.
			Assert.That(Browser.Open(m_Applet, 1001), Does.Contain("You do not have the right to sign up for Direct Debit.").And.Contain("Closed with Cancel"));
		}

		[Test]
		public void AccountWithoutContactsShowsTheMessage()
		{
			Assert.That(Browser.Open(m_Applet, 1002), Does.Contain("The account has no contacts."));
		}

		[Test]
		public void NextNeedsABankThenShowsItsDirectDebitFields()
		{
			Browser.Open(m_Applet, 1001);
			// Next with no bank picked stays on screen one with the message.
			Assert.That(Browser.Raise("OnClickNext", "btnNext"), Does.Contain("Please select a bank account first."));

			string html = OpenScreenTwo("rdBank_22");

			Assert.That(html, Does.Contain("Smith, John - ID ending 1234").And.Contain("Routing number 071000013"));
			Assert.That(html, Does.Contain("Credit Union Savings # ********987").And.Contain("9 Oak Avenue").And.Contain("Springfield, IL 62702"));
			// The options are 0 plus the days 5, 15 and 21 that Reset writes into
			// DirectDebitSetup; 5, the first day, is preselected.
			Assert.That(html, Does.Contain("<option value=\"0\">0</option><option value=\"5\" selected=\"selected\">5</option><option value=\"15\">15</option><option value=\"21\">21</option></select>"));
			Assert.That(Browser.Field("ebCycleDescription")["value"], Is.EqualTo("Direct Debit runs on the 5th of the month."));
			// This is the DirectDebitTransmitDate that Reset gives bank 22.
			Assert.That(Browser.Field("ebTransmit")["value"], Is.EqualTo("2026-03-01"));
			Assert.That(Browser.Field("ebEffectiveDate")["value"], Is.EqualTo(DateTime.Today.ToString("yyyy-MM-dd")));
		}

		[Test]
		public void CycleDescriptionNamesTheDay()
		{
			OpenScreenTwo("rdBank_22");

			foreach (string day in new[] { "1st", "2nd", "3rd", "4th", "11th", "21st", "22nd", "23rd", "28th" })
			{
				// Stripping the two-letter suffix posts the bare day, e.g. "11th" becomes "11".
				// The field is set directly, so days the list does not offer can still be posted.
				// 11 checks the teen case ("11th", not "11st").
				Browser.Raise("OnSelectDDCycle", "ddbDDCycle", "ddbDDCycle", day.Substring(0, day.Length - 2));
				Assert.That(Browser.Field("ebCycleDescription")["value"], Is.EqualTo("Direct Debit runs on the " + day + " of the month."));
			}
			Browser.Raise("OnSelectDDCycle", "ddbDDCycle", "ddbDDCycle", "0");
			// Cycle 0 stands for the bill due date.
			Assert.That(Browser.Field("ebCycleDescription")["value"], Is.EqualTo("Direct Debit on bill due date."));
		}

		[Test]
		public void NoCycleDaysHideTheCycleList()
		{
			Db.Execute("UPDATE DirectDebitSetup SET DirectDebitCycle1Day = 0");

			// The closing quote matches the end of the control's name attribute, not just any text
			// containing the word.
			Assert.That(OpenScreenTwo("rdBank_22"), Does.Not.Contain("ddbDDCycle\""));
			Assert.That(Browser.Field("ebCycleDescription")["value"], Is.EqualTo("Direct Debit on bill due date."));
		}

		[Test]
		public void NoSetupRowHidesSave()
		{
			// Reset's INSERT OR REPLACE restores the setup row.
			Db.Execute("DELETE FROM DirectDebitSetup");

			Assert.That(OpenScreenTwo("rdBank_22"), Does.Contain("The Direct Debit setup is missing").And.Not.Contain("btnSave"));
		}

		[Test]
		public void DonationTickFillsTheAmountAndUntickClearsIt()
		{
			OpenScreenTwo("rdBank_22");
			Assert.That(Browser.Field("donationAmount"), Does.ContainKey("disabled"));

			// Raise toggles a checkbox: Form leaves out an unchecked box, so Raise adds "on".
			// After the tick the page has the box checked, so the second Raise removes it, which
			// unticks.
			Browser.Raise("OnIncludeDonationCheckChange", "includeDonation");
			Assert.That(Browser.Field("donationAmount"), Does.Not.ContainKey("disabled"));
			Assert.That(decimal.Parse(Browser.Field("donationAmount")["value"]), Is.EqualTo(5m));

			Browser.Raise("OnIncludeDonationCheckChange", "includeDonation");
			Assert.That(Browser.Field("donationAmount"), Does.ContainKey("disabled"));
			Assert.That(Browser.Field("donationAmount")["value"], Is.EqualTo("0"));
		}

		[Test]
		public void DonationHiddenWhenSwitchedOff()
		{
			// Only the donation switch is turned off; Reset turns every switch back on.
			Db.Execute("UPDATE FeatureSwitch SET IsActivated = 0 WHERE SwitchType = 'DirectDebitDonation'");

			Assert.That(OpenScreenTwo("rdBank_22"), Does.Not.Contain("includeDonation").And.Not.Contain("donationAmount"));
		}

		[Test]
		public void SaveChecksTheDatesThenAddsTheDirectDebit()
		{
			OpenScreenTwo("rdBank_22");

			// 2026-02-28 is before bank 22's transmit date, 2026-03-01, so the save is refused and
			// the field shows that date again.
			Assert.That(Browser.Raise("OnClickSave", "btnSave", "ebTransmit", "2026-02-28"), Does.Contain("Invalid transmit date: The transmit date cannot be before"));
			Assert.That(Browser.Field("ebTransmit")["value"], Is.EqualTo("2026-03-01"));

			Assert.That(Browser.Raise("OnClickSave", "btnSave", "ebEffectiveDate", "2026-06-01", "ebDirectDebitExpireDate", "2026-05-31"),
				Does.Contain("Invalid expire date: The expire date cannot be before the effective date."));
			Assert.That(Browser.Field("ebDirectDebitExpireDate"), Does.Not.ContainKey("value"));

			// The effective date is not posted again here. Form re-posts the 2026-06-01 that the
			// refused save left in the page, which is why the stored row has it.
			Browser.Raise("OnIncludeDonationCheckChange", "includeDonation");
			Assert.That(Browser.Raise("OnClickSave", "btnSave", "ddbDDCycle", "21", "ebTransmit", "2026-04-01", "ebDirectDebitExpireDate", "2027-06-30",
				"ebExpireReason", "Moving"), Does.Contain("Closed with Refresh"));
			Assert.That(Db.Execute("SELECT AccountKey || ' ' || IdentityBankingKey || ' ' || DirectDebitCycle || ' ' || date(TransmitDate) || ' ' || date(EffectiveDate) || ' ' || " +
				"date(ExpireDate) || ' ' || ExpireReason || ' ' || IncludeDonation || ' ' || DonationAmount FROM AccountDirectDebit ORDER BY AccountDirectDebitKey DESC LIMIT 1"),
				Is.EqualTo("1001 22 21 2026-04-01 2026-06-01 2027-06-30 Moving 1 5"));
			// The update applet now finds bank 22 as the account's direct debit.
			Assert.That(Browser.Open("AccountDirectDebitUpdateApplet", 1001), Does.Contain("Credit Union Savings # ********987"));
		}

		[Test]
		public void AddBankAccountShowsTheNewBank()
		{
			Browser.Open(m_Applet, 1001);
			Assert.That(Browser.Raise("OnClickAddBankAccount", "lblAddBankAccount"), Does.Contain("<h1>Add Bank Account</h1>"));

			// Identity key 12 must be one of the identities the signup applet passed to Add Bank
			// Account. A successful save closes with Refresh, and the signup list is reloaded to
			// show the new bank.
			string html = Browser.Raise("OnClickSave", "btnSave", "ddbIdentity", "12", "ebBank", "Lake Bank", "ebAccountNumber", "24681357", "ebRoutingNumber", "91000019");

			Assert.That(html, Does.Contain("<h1>Direct Debit Signup</h1>").And.Contain("Lake Bank Checking# ********1357"));
		}

		[Test]
		public void UpdateBankAccountNeedsABankThenShowsTheChange()
		{
			Browser.Open(m_Applet, 1001);
			Assert.That(Browser.Raise("OnClickUpdateBankAccount", "lblUpdateBankAccount"), Does.Contain("Please select a bank account first."));

			// Reset sets bank 23's number to 55554444; the update below changes its last four
			// digits to 9999.
			Browser.Raise("OnSelectBankingInfoButton", "rdBank_23");
			Browser.Raise("OnClickUpdateBankAccount", "lblUpdateBankAccount");
			Assert.That(Browser.Field("ebBank")["value"], Is.EqualTo("River Bank"));

			Assert.That(Browser.Raise("OnClickSave", "btnSave", "ebAccountNumber", "55559999"), Does.Contain("River Bank Checking# ********9999"));
		}

		[Test]
		public void SaveChecksTheTransmitDateOfTheUpdatedBank()
		{
			OpenScreenTwo("rdBank_22");
			// On screen two the link carries the bank key as its suffix. The save below sets that
			// bank's transmit date to 2026-05-01 on the update window.
			Browser.Raise("OnClickUpdateBankAccount", "lblUpdateBankAccount_22");
			Browser.Raise("OnClickSave", "btnSave", "ebTransmitDate", "2026-05-01");

			// 2026-04-01 is refused, so the check uses the bank's updated date and not the one
			// read when Next was pressed.
			Assert.That(Browser.Raise("OnClickSave", "btnSave", "ebTransmit", "2026-04-01"), Does.Contain("Invalid transmit date"));
		}

		[Test]
		public void PreviousKeepsThePickAndCloseCancels()
		{
			OpenScreenTwo("rdBank_22");

			// Previous returns to screen one with bank 22 still checked.
			Assert.That(Browser.Raise("OnClickPrevious", "btnPrev"), Does.Contain("rdBank_22\" checked=\"checked\""));
			Assert.That(Browser.Raise("OnClickClose", "btnClose"), Does.Contain("Closed with Cancel"));
		}
	}
}

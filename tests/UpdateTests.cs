/*
 * NUnit tests that drive AccountDirectDebitUpdateApplet through Browser and Db against seeded
 * data: account 1001 with direct debit key 2 and bank accounts 21 and 22. Db.Execute changes
 * rights or rows before Browser.Open loads the applet for an account. Browser.Raise fires a named
 * event on a control, and any name/value pairs after the control set those fields first. The tests
 * check the returned HTML or the attributes of one field read with Browser.Field.
 */
using NUnit.Framework;

namespace Welririx.Tests
{
	/// <summary>
	/// The jobs of AccountDirectDebitUpdateApplet, run from the launcher as a user runs them.
	/// </summary>
	[TestFixture]
	public class UpdateTests : SiteTest
	{
		/// <summary>
		/// Applet name passed to Browser.Open in every test.
		/// </summary>
		private const string m_Applet = "AccountDirectDebitUpdateApplet";

		/// <summary>
		/// Controls that update mode leaves enabled and view mode disables, so both mode tests loop
		/// over this one list.
		/// </summary>
		private static readonly string[] m_ViewModeDisabled = { "ddbDDCycle", "ebTransmit", "ebDirectDebitExpireDate", "ebExpireReason", "includeDonation",
			"ebCycleDescription", "ebEffectiveDate" };

		[Test]
		public void OpenInUpdateModeShowsTheDirectDebitAndCloseCancels()
		{
			string html = Browser.Open(m_Applet, 1001);

			Assert.That(html, Does.Contain("<h1>Update Direct Debit</h1>").And.Contain("btnSave").And.Not.Contain("btnPrev"));
			Assert.That(html, Does.Contain("Smith, John - ID ending 1234").And.Contain("First Bank Checking # ********6789").And.Contain("Select another Bank Account"));
			Assert.That(html, Does.Contain("<option value=\"15\" selected=\"selected\">"));
			Assert.That(Browser.Field("ebTransmit")["value"], Is.EqualTo("2026-01-05"));
			foreach (string field in m_ViewModeDisabled)
			{
				// The third argument names the failing field in the assertion message.
				Assert.That(Browser.Field(field), Does.Not.ContainKey("disabled"), field);
			}
			Assert.That(Browser.Raise("OnClickClose", "btnClose"), Does.Contain("Closed with Cancel"));
		}

		[Test]
		public void OpenInViewModeHidesSaveAndDisablesTheFields()
		{
			Db.Execute("DELETE FROM UserRight WHERE AccessID = 35594");

			Assert.That(Browser.Open(m_Applet, 1001), Does.Contain("<h1>View Direct Debit</h1>").And.Not.Contain("btnSave").And.Not.Contain("Select another Bank Account"));
			foreach (string field in m_ViewModeDisabled)
			{
				Assert.That(Browser.Field(field), Does.ContainKey("disabled"), field);
			}
		}

		[Test]
		public void OpenWithoutTheRightsRefusesAndCancels()
		{
			Db.Execute("DELETE FROM UserRight WHERE AccessID IN (35593, 35594)");

			Assert.That(Browser.Open(m_Applet, 1001), Does.Contain("You do not have the right to view or update the Direct Debit.").And.Contain("Closed with Cancel"));
		}

		[Test]
		public void AccountWithoutDirectDebitOpensNothing()
		{
			Assert.That(Browser.Open(m_Applet, 1002), Does.Contain("No data found. Account 1002 has no Direct Debit."));
		}

		[Test]
		public void DirectDebitWithoutBankShowsNoInformation()
		{
			// With no banking key the bank block is replaced by a message and lblRouting is
			// absent.
			Db.Execute("UPDATE AccountDirectDebit SET IdentityBankingKey = NULL WHERE AccountDirectDebitKey = 2");

			Assert.That(Browser.Open(m_Applet, 1001), Does.Contain("No bank information is available.").And.Not.Contain("lblRouting"));
		}

		[Test]
		public void NextTakesThePickedBanksDates()
		{
			Browser.Open(m_Applet, 1001);
			// Opening the picker checks the direct debit's current bank, 21.
			Assert.That(Browser.Raise("OnClickSelectBankAccount", "lblSelectBankAccount_2"), Does.Contain("rdBank_21\" checked=\"checked\""));
			Browser.Raise("OnSelectBankingInfoButton", "rdBank_22");

			// Picking bank 22 changes the transmit and expire dates, but the effective date stays
			// 2026-02-01.
			Assert.That(Browser.Raise("OnClickNext", "btnNext"), Does.Contain("Credit Union Savings # ********987"));
			Assert.That(Browser.Field("ebTransmit")["value"], Is.EqualTo("2026-03-01"));
			Assert.That(Browser.Field("ebDirectDebitExpireDate")["value"], Is.EqualTo("2027-12-31"));
			Assert.That(Browser.Field("ebEffectiveDate")["value"], Is.EqualTo("2026-02-01"));

			// Picking bank 21 again brings back its transmit date of 2026-01-05, so the dates
			// follow each pick and do not stay from the last one.
			Browser.Raise("OnClickSelectBankAccount", "lblSelectBankAccount_2");
			Browser.Raise("OnSelectBankingInfoButton", "rdBank_21");
			Browser.Raise("OnClickNext", "btnNext");
			Assert.That(Browser.Field("ebTransmit")["value"], Is.EqualTo("2026-01-05"));
			Assert.That(Browser.Field("ebEffectiveDate")["value"], Is.EqualTo("2026-02-01"));
		}

		[Test]
		public void DonationRunsOnLoadOnlyInUpdateMode()
		{
			Db.Execute("UPDATE AccountDirectDebit SET IncludeDonation = 1 WHERE AccountDirectDebitKey = 2");

			Browser.Open(m_Applet, 1001);
			Assert.That(Browser.Field("donationAmount"), Does.Not.ContainKey("disabled"));
			// The value is parsed as a decimal, so the test checks the amount 5 and not a fixed
			// text format.
			Assert.That(decimal.Parse(Browser.Field("donationAmount")["value"]), Is.EqualTo(5m));
			// Clearing the checkbox disables the amount field.
			Browser.Raise("OnIncludeDonationCheckChange", "includeDonation");
			Assert.That(Browser.Field("donationAmount"), Does.ContainKey("disabled"));

			// In view mode the donation stays disabled at "0" even though IncludeDonation is 1.
			Db.Execute("DELETE FROM UserRight WHERE AccessID = 35594");
			Browser.Open(m_Applet, 1001);
			Assert.That(Browser.Field("donationAmount"), Does.ContainKey("disabled"));
			Assert.That(Browser.Field("donationAmount")["value"], Is.EqualTo("0"));
		}

		[Test]
		public void SaveChecksTheDatesThenUpdatesTheDirectDebit()
		{
			Browser.Open(m_Applet, 1001);

			// A transmit date one day earlier is refused, and the field shows its previous value
			// of 2026-01-05 again.
			Assert.That(Browser.Raise("OnClickSave", "btnSave", "ebTransmit", "2026-01-04"), Does.Contain("Invalid transmit date: The transmit date cannot be before"));
			Assert.That(Browser.Field("ebTransmit")["value"], Is.EqualTo("2026-01-05"));

			// The expire date 2026-01-09 falls before the stored effective date 2026-01-10, and
			// after the refusal the field has no value attribute.
			Assert.That(Browser.Raise("OnClickSave", "btnSave", "ebDirectDebitExpireDate", "2026-01-09"), Does.Contain("Invalid expire date: The expire date cannot be before the effective date."));
			Assert.That(Browser.Field("ebDirectDebitExpireDate"), Does.Not.ContainKey("value"));

			Assert.That(Browser.Raise("OnClickSave", "btnSave", "ddbDDCycle", "21", "ebTransmit", "2026-02-01", "ebDirectDebitExpireDate", "2026-12-31", "ebExpireReason", "Closing"),
				Does.Contain("Closed with Refresh"));
			// The SQLite || concatenation gives bank 21, cycle 21, the new transmit date, the
			// unchanged effective date 2026-01-10, then the expire date and reason.
			Assert.That(Db.Execute("SELECT IdentityBankingKey || ' ' || DirectDebitCycle || ' ' || date(TransmitDate) || ' ' || date(EffectiveDate) || ' ' || date(ExpireDate) || ' ' || " +
				"ExpireReason FROM AccountDirectDebit WHERE AccountDirectDebitKey = 2"), Is.EqualTo("21 21 2026-02-01 2026-01-10 2026-12-31 Closing"));
		}

		[Test]
		public void UpdateBankAccountShowsTheChange()
		{
			Browser.Open(m_Applet, 1001);
			// Save on the bank form returns to the update page, which shows the edited city.
			Browser.Raise("OnClickUpdateBankAccount", "lblUpdateBankAccount_21");

			Assert.That(Browser.Raise("OnClickSave", "btnSave", "ebCity", "Chicago"), Does.Contain("<h1>Update Direct Debit</h1>").And.Contain("Chicago, IL 62701"));

			Browser.Raise("OnClickUpdateBankAccount", "lblUpdateBankAccount_21");
			Browser.Raise("OnClickSave", "btnSave", "ebTransmitDate", "2026-02-01");
			// After a second bank edit, a direct debit save with transmit date 2026-01-20 is still
			// refused.
			Assert.That(Browser.Raise("OnClickSave", "btnSave", "ebTransmit", "2026-01-20"), Does.Contain("Invalid transmit date"));
		}
	}
}

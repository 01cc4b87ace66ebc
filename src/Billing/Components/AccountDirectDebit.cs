/*
 * Reads and writes an account's Direct Debit row in table AccountDirectDebit and keeps its values
 * in properties. Callers set Account.AccountKey first. Load then fills the properties from that
 * account's newest row and, when the row names a bank account, loads it too. Add inserts a row for
 * the account and calls Update, which writes every column to the row that AccountDirectDebitKey
 * names. Results are combined with '+', which keeps the worst severity.
 */
using System;
using System.Linq;

using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Resources;

namespace Welririx.Billing
{
	/// <summary>
	/// The account a component belongs to.
	/// </summary>
	public class Account
	{
		public int AccountKey { get; set; }
	}

	public interface IAccountDirectDebit
	{
		Account Account { get; }

		int AccountDirectDebitKey { get; }

		IIdentityBanking IdentityBankingInformation { get; }

		int DirectDebitCycle { get; set; }

		DateTime TransmitDate { get; set; }

		DateTime EffectiveDate { get; set; }

		DateTime ExpireDate { get; set; }

		Result Load();

		Result Add();

		Result Update();
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// An account's Direct Debit: the bank account it draws on, its cycle, dates and donation
	/// (table AccountDirectDebit).
	/// </summary>
	//---------------------------------------------------------------------
	public class AccountDirectDebit : IAccountDirectDebit
	{
		/// <summary>
		/// Both objects exist from the start, so a caller can set Account.AccountKey before Load or
		/// Add, and Load can write IdentityBankingKey without a null check.
		/// </summary>
		public AccountDirectDebit()
		{
			Account = new Account();
			IdentityBankingInformation = new IdentityBanking();
		}

		public Account Account { get; private set; }

		public int AccountDirectDebitKey { get; private set; }

		public IIdentityBanking IdentityBankingInformation { get; private set; }

		public int DirectDebitCycle { get; set; }

		public DateTime TransmitDate { get; set; }

		public DateTime EffectiveDate { get; set; }

		public DateTime ExpireDate { get; set; }

		public string ExpireReason { get; set; }

		public bool IncludeDonation { get; set; }

		public decimal DonationAmount { get; set; }

		/// <summary>
		/// Loads the latest Direct Debit of Account.AccountKey and its bank account; none: a no-data-found Result.
		/// </summary>
		public Result Load()
		{
			Result result = Result.Success;

			// Sorting by key descending and taking the first row picks the newest row: with keys 4
			// and 9, row 9 is loaded.
			DBRow row = Database.Query("SELECT * FROM AccountDirectDebit WHERE AccountKey = @p0 ORDER BY AccountDirectDebitKey DESC", Account.AccountKey).FirstOrDefault();
			if (row != null)
			{
				AccountDirectDebitKey = row.Get<int>("AccountDirectDebitKey");
				DirectDebitCycle = row.Get<int>("DirectDebitCycle");
				TransmitDate = row.Get<DateTime>("TransmitDate");
				EffectiveDate = row.Get<DateTime>("EffectiveDate");
				ExpireDate = row.Get<DateTime>("ExpireDate");
				ExpireReason = row.Get<string>("ExpireReason");
				IncludeDonation = row.Get<bool>("IncludeDonation");
				DonationAmount = row.Get<decimal>("DonationAmount");
				IdentityBankingInformation.IdentityBankingKey = row.Get<int>("IdentityBankingKey");

				// The bank account is loaded only when its key is above 1; otherwise only the key
				// is set. A failed load makes Load's Result unsuccessful through '+'.
				if (IdentityBankingInformation.IdentityBankingKey > 1)
				{
					result += IdentityBankingInformation.LoadByKey();
				}
			}
			else
			{
				// NoDataFound still counts as IsSuccess, so callers check IsNoDataFound. The
				// properties keep their earlier values.
				result = new Result(this, 0L, ResultSeverity.NoDataFound, "Account " + Account.AccountKey + " has no Direct Debit.");
			}

			return result;
		}

		public Result Add()
		{
			Result result = Result.Success;

			// The insert fills only AccountKey. The value Execute returns becomes the new key,
			// which the Update call needs to find this row.
			AccountDirectDebitKey = (int)Database.Execute("INSERT INTO AccountDirectDebit (AccountKey) VALUES (@p0)", Account.AccountKey);
			result += Update();

			return result;
		}

		public Result Update()
		{
			Result result = Result.Success;

			// @p0 is the key and @p1 to @p8 are the columns, in order. AccountDirectDebitKey must
			// already come from Load or Add.
			Database.Execute("UPDATE AccountDirectDebit SET IdentityBankingKey = @p1, DirectDebitCycle = @p2, TransmitDate = @p3, EffectiveDate = @p4, " +
				"ExpireDate = @p5, ExpireReason = @p6, IncludeDonation = @p7, DonationAmount = @p8 WHERE AccountDirectDebitKey = @p0",
				AccountDirectDebitKey, IdentityBankingInformation.IdentityBankingKey, DirectDebitCycle, TransmitDate, EffectiveDate,
				ExpireDate, ExpireReason, IncludeDonation, DonationAmount);

			return result;
		}
	}
}

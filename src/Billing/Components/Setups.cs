using System.Collections.Generic;
using System.Linq;

using Welririx.Core;
using Welririx.Core.Data;

namespace Welririx.Billing
{
	public interface IDirectDebitSetup
	{
		int DirectDebitCycle1Day { get; }

		int DirectDebitCycle2Day { get; }

		int DirectDebitCycle3Day { get; }

		int DirectDebitCycle4Day { get; }

		Result Load(DBOperativeCollection p_Operatives);
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// The Direct Debit setup: the days of the month a Direct Debit may run on (table DirectDebitSetup).
	/// </summary>
	//---------------------------------------------------------------------
	public class DirectDebitSetup : IDirectDebitSetup
	{
		public int DirectDebitCycle1Day { get; private set; }

		public int DirectDebitCycle2Day { get; private set; }

		public int DirectDebitCycle3Day { get; private set; }

		public int DirectDebitCycle4Day { get; private set; }

		/// <summary>
		/// Loads the setup that the operatives select; none: a no-data-found Result.
		/// </summary>
		public Result Load(DBOperativeCollection p_Operatives)
		{
			Result result = Result.Success;

			List<object> args = new List<object>();
			string where = p_Operatives.ToWhereClause(args);
			DBRow row = Database.Query("SELECT * FROM DirectDebitSetup WHERE " + where, args.ToArray()).FirstOrDefault();
			if (row != null)
			{
				DirectDebitCycle1Day = row.Get<int>("DirectDebitCycle1Day");
				DirectDebitCycle2Day = row.Get<int>("DirectDebitCycle2Day");
				DirectDebitCycle3Day = row.Get<int>("DirectDebitCycle3Day");
				DirectDebitCycle4Day = row.Get<int>("DirectDebitCycle4Day");
			}
			else
			{
				result = new Result(this, 0L, ResultSeverity.NoDataFound, "There is no Direct Debit setup.");
			}

			return result;
		}
	}

	/// <summary>
	/// The Billing feature switches.
	/// </summary>
	public enum BillingFeatureSwitches { DirectDebitDonation, DigitalPaymentAgreementWithDonation }

	public interface IFeatureSwitches
	{
		bool IsActivated { get; }

		Result LoadBySwitchType(BillingFeatureSwitches p_SwitchType);
	}

	/// <summary>
	/// Whether a feature is switched on (table FeatureSwitch); a switch without a row is off.
	/// </summary>
	public class FeatureSwitches : IFeatureSwitches
	{
		public bool IsActivated { get; private set; }

		public Result LoadBySwitchType(BillingFeatureSwitches p_SwitchType)
		{
			Result result = Result.Success;

			DBRow row = Database.Query("SELECT IsActivated FROM FeatureSwitch WHERE SwitchType = @p0", p_SwitchType.ToString()).FirstOrDefault();
			IsActivated = row != null && row.Get<bool>("IsActivated");

			return result;
		}
	}

	public interface IDonationSetup
	{
		decimal DonationAmount { get; }

		Result GetDonationSetup();
	}

	/// <summary>
	/// The donation offered with a Direct Debit (table DonationSetup).
	/// </summary>
	public class DonationSetup : IDonationSetup
	{
		public decimal DonationAmount { get; private set; }

		public Result GetDonationSetup()
		{
			Result result = Result.Success;

			DBRow row = Database.Query("SELECT DonationAmount FROM DonationSetup ORDER BY DonationSetupKey").FirstOrDefault();
			DonationAmount = row != null ? row.Get<decimal>("DonationAmount") : NullDefault.DecimalDefault;

			return result;
		}
	}
}

// Stand-in for the maker's Welririx.Resources module: identities, their bank accounts (the Identity and
// IdentityBanking tables of stubs/data/Resources.sql) and the Add and Update Bank Account applets, which share
// the plain page Host/BankAccount.aspx.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Resources
{
	public enum DirectDebitAcctType { Checking, Savings }

	/// <summary>
	/// A person or company known to the product.
	/// </summary>
	public class Identity
	{
		public int IdentityKey { get; set; }

		public string LastName { get; set; }

		public string FirstName { get; set; }

		public string IDLast4 { get; set; }

		/// <summary>
		/// The identity of a row that holds the Identity table's columns.
		/// </summary>
		public static Identity FromRow(DBRow p_Row)
		{
			return new Identity
			{
				IdentityKey = p_Row.Get<int>("IdentityKey"),
				LastName = p_Row.Get<string>("LastName"),
				FirstName = p_Row.Get<string>("FirstName"),
				IDLast4 = p_Row.Get<string>("IDLast4")
			};
		}
	}

	public interface IIdentityBanking
	{
		int IdentityBankingKey { get; set; }

		string Bank { get; }

		DirectDebitAcctType BankAccountType { get; }

		string BankAccountNumber { get; }

		int BankRoutingNumber { get; }

		string BankAddress { get; }

		string BankCity { get; }

		string BankState { get; }

		string BankZIP { get; }

		Identity Identity { get; }

		DateTime DirectDebitTransmitDate { get; }

		DateTime EffectiveDate { get; }

		DateTime ExpireDate { get; }

		Result LoadByKey();
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// One bank account of an identity.
	/// </summary>
	//---------------------------------------------------------------------
	public class IdentityBanking : IIdentityBanking
	{
		private const string m_Select = "SELECT * FROM IdentityBanking b JOIN Identity i ON i.IdentityKey = b.IdentityKey ";

		public int IdentityBankingKey { get; set; }

		public string Bank { get; set; }

		public DirectDebitAcctType BankAccountType { get; set; }

		public string BankAccountNumber { get; set; }

		public int BankRoutingNumber { get; set; }

		public string BankAddress { get; set; }

		public string BankCity { get; set; }

		public string BankState { get; set; }

		public string BankZIP { get; set; }

		public Identity Identity { get; set; }

		public DateTime DirectDebitTransmitDate { get; set; }

		public DateTime EffectiveDate { get; set; }

		public DateTime ExpireDate { get; set; }

		/// <summary>
		/// Loads the bank account of IdentityBankingKey; no such row: a no-data-found Result.
		/// </summary>
		public Result LoadByKey()
		{
			Result result = Result.Success;

			DBRow row = Database.Query(m_Select + "WHERE b.IdentityBankingKey = @p0", IdentityBankingKey).FirstOrDefault();
			if (row != null)
			{
				Fill(row);
			}
			else
			{
				result = new Result(this, 0L, ResultSeverity.NoDataFound, "Bank account " + IdentityBankingKey + " is not found.");
			}

			return result;
		}

		internal static List<IdentityBanking> LoadByIdentity(int p_IdentityKey)
		{
			return Database.Query(m_Select + "WHERE b.IdentityKey = @p0 ORDER BY b.IdentityBankingKey", p_IdentityKey)
				.Select(row => { IdentityBanking bank = new IdentityBanking(); bank.Fill(row); return bank; }).ToList();
		}

		internal Result Add()
		{
			IdentityBankingKey = (int)Database.Execute("INSERT INTO IdentityBanking (IdentityKey) VALUES (@p0)", Identity.IdentityKey);
			return Update();
		}

		internal Result Update()
		{
			Database.Execute("UPDATE IdentityBanking SET Bank = @p1, BankAccountType = @p2, BankAccountNumber = @p3, BankRoutingNumber = @p4, " +
				"BankAddress = @p5, BankCity = @p6, BankState = @p7, BankZIP = @p8, DirectDebitTransmitDate = @p9, EffectiveDate = @p10, " +
				"ExpireDate = @p11 WHERE IdentityBankingKey = @p0", IdentityBankingKey, Bank, BankAccountType.ToString(), BankAccountNumber,
				BankRoutingNumber, BankAddress, BankCity, BankState, BankZIP, DirectDebitTransmitDate, EffectiveDate, ExpireDate);
			return Result.Success;
		}

		private void Fill(DBRow p_Row)
		{
			IdentityBankingKey = p_Row.Get<int>("IdentityBankingKey");
			Bank = p_Row.Get<string>("Bank");
			BankAccountType = p_Row.Get<DirectDebitAcctType>("BankAccountType");
			BankAccountNumber = p_Row.Get<string>("BankAccountNumber") ?? NullDefault.StringDefault;
			BankRoutingNumber = p_Row.Get<int>("BankRoutingNumber");
			BankAddress = p_Row.Get<string>("BankAddress");
			BankCity = p_Row.Get<string>("BankCity");
			BankState = p_Row.Get<string>("BankState");
			BankZIP = p_Row.Get<string>("BankZIP");
			DirectDebitTransmitDate = p_Row.Get<DateTime>("DirectDebitTransmitDate");
			EffectiveDate = p_Row.Get<DateTime>("EffectiveDate");
			ExpireDate = p_Row.Get<DateTime>("ExpireDate");
			Identity = Identity.FromRow(p_Row);
		}
	}

	public interface IIdentityBankingCollection : IEnumerable
	{
		int Identity { get; set; }

		int Count { get; }

		Result Load();
	}

	/// <summary>
	/// The bank accounts of one identity.
	/// </summary>
	public class IdentityBankingCollection : IIdentityBankingCollection
	{
		private List<IdentityBanking> m_Banks = new List<IdentityBanking>();

		public int Identity { get; set; }

		public int Count { get { return m_Banks.Count; } }

		public Result Load()
		{
			m_Banks = IdentityBanking.LoadByIdentity(Identity);
			return Result.Success;
		}

		public IEnumerator GetEnumerator()
		{
			return m_Banks.GetEnumerator();
		}
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// The Add and Update Bank Account window: the bank account's fields, Save and Close.
	/// </summary>
	//---------------------------------------------------------------------
	public abstract class BankAccountApplet : ChildVisualApplet
	{
		protected const string m_CompId_Bank = "Bank";

		protected override string PageUrl
		{
			get { return VirtualPathUtility.ToAbsolute("~/Host/BankAccount.aspx"); }
		}

		protected IdentityBanking Bank
		{
			get { return (IdentityBanking)CompList.GetByID(m_CompId_Bank); }
		}

		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;

			result += base.SetDefaultValues();
			CompList.Add("Welririx.Resources.IdentityBanking", m_CompId_Bank);

			return result;
		}

		protected override Result InitialLoad()
		{
			Result result = Result.Success;

			result += base.InitialLoad();
			((DropDownBox)FindControl("ddbType")).Items.AddRange(Enum.GetNames(typeof(DirectDebitAcctType)).Select(name => new DropDownItem(name, name, "")));

			return result;
		}

		protected abstract Result Save();

		public Result OnClickSave()
		{
			Result result = Result.Success;

			if (ValidatePageControls())
			{
				result += Save();
				if (result.IsSuccess)
				{
					result += CloseModalView(true, "Refresh");
				}
			}

			return result;
		}

		public Result OnClickClose()
		{
			return CloseModalView(true, "Cancel");
		}
	}

	/// <summary>
	/// Adds a bank account to one of the identities it is given.
	/// </summary>
	public class AddBankAccountApplet : BankAccountApplet
	{
		private List<Identity> m_Identities;

		public Result InitView(ArrayList p_Identities)
		{
			m_Identities = p_Identities.Cast<Identity>().ToList();
			return OpenModalWindow(PageUrl, 400, 400, "Add Bank Account");
		}

		protected override Result InitialLoad()
		{
			Result result = Result.Success;

			result += base.InitialLoad();
			((DropDownBox)FindControl("ddbIdentity")).Items.AddRange(m_Identities.Select(identity =>
				new DropDownItem(identity.LastName + ", " + identity.FirstName, identity.IdentityKey.ToString(), "")));

			return result;
		}

		protected override Result Save()
		{
			int identityKey = Converter.CastToInt(GetControlValueContaining("ddbIdentity"));
			Bank.Identity = m_Identities.First(identity => identity.IdentityKey == identityKey);
			return Bank.Add();
		}
	}

	/// <summary>
	/// Changes the bank account of the key it is given.
	/// </summary>
	public class UpdateBankAccountApplet : BankAccountApplet
	{
		public Result InitView(int p_IdentityBankingKey)
		{
			Result result = Result.Success;

			Bank.IdentityBankingKey = p_IdentityBankingKey;
			result += Bank.LoadByKey();
			if (result.IsSuccess)
			{
				result += OpenModalWindow(PageUrl, 400, 400, "Update Bank Account");
			}

			return result;
		}

		protected override Result InitialLoad()
		{
			Result result = Result.Success;

			result += base.InitialLoad();
			FindControl("ddbIdentity").Visible = false;

			return result;
		}

		protected override Result Save()
		{
			return Bank.Update();
		}
	}
}

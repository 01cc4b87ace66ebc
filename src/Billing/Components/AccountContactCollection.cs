/*
 * Keeps the contacts of one account in memory. Set Account, then call Load, which replaces the
 * list with one AccountContact per Identity row joined through AccountContact, ordered by
 * AccountContactKey. Count and the enumerator read that list, and Clear empties it without
 * touching the database.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Resources;

namespace Welririx.Billing
{
	public interface IAccountContact
	{
		Identity Identity { get; }
	}

	/// <summary>
	/// A contact of an account: one of its identities.
	/// </summary>
	public class AccountContact : IAccountContact
	{
		public Identity Identity { get; set; }
	}

	public interface IAccountContactCollection : IEnumerable
	{
		int Account { get; set; }

		int Count { get; }

		Result Clear();

		Result Load();
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// The contacts of an account (table AccountContact).
	/// </summary>
	//---------------------------------------------------------------------
	public class AccountContactCollection : IAccountContactCollection
	{
		private readonly List<IAccountContact> m_Contacts = new List<IAccountContact>();

		public int Account { get; set; }

		public int Count { get { return m_Contacts.Count; } }

		public Result Clear()
		{
			m_Contacts.Clear();
			return Result.Success;
		}

		public Result Load()
		{
			Result result = Result.Success;

			m_Contacts.Clear();
			// The inner join drops links whose identity row is missing. An account with no
			// contacts leaves the list empty, and Load still returns Success.
			m_Contacts.AddRange(Database.Query("SELECT i.* FROM AccountContact c JOIN Identity i ON i.IdentityKey = c.IdentityKey " +
				"WHERE c.AccountKey = @p0 ORDER BY c.AccountContactKey", Account).Select(row => new AccountContact { Identity = Identity.FromRow(row) }));

			return result;
		}

		/// <summary>
		/// The enumerator is non-generic, so callers must cast each item to IAccountContact.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return m_Contacts.GetEnumerator();
		}
	}
}

// Stand-in for the product's sign-in: one signed-in user, whose rights are the rows of the UserRight table.
using Welririx.Core.Data;

namespace Welririx.Core
{
	/// <summary>
	/// The signed-in user.
	/// </summary>
	public class User
	{
		public static readonly User Current = new User();

		/// <summary>
		/// Whether the user holds the right.
		/// </summary>
		public bool HasAccess(int p_AccessId)
		{
			return Database.Query("SELECT AccessID FROM UserRight WHERE AccessID = @p0", p_AccessId).Count > 0;
		}
	}
}

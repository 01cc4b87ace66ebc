// Stand-in for the maker's Welririx.Core platform: results, null defaults, conversions, the server
// application (string table, component factory, enumeration config) and the applets' component list.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web.Compilation;
using System.Web.Hosting;
using Welririx.Core.Configuration;

namespace Welririx.Core
{
	//---------------------------------------------------------------------
	/// <summary>
	/// How bad a Result is; NoDataFound is a success that found nothing.
	/// </summary>
	//---------------------------------------------------------------------
	public enum ResultSeverity { Success, NoDataFound, Error }

	//---------------------------------------------------------------------
	/// <summary>
	/// The outcome of an operation: '+' keeps the worst severity, the no-data-found mark and the messages.
	/// </summary>
	//---------------------------------------------------------------------
	public class Result
	{
		public static readonly Result Success = new Result(null, 0L, ResultSeverity.Success, null);

		private readonly ResultSeverity m_Severity;
		private readonly bool m_NoDataFound;

		public Result(object p_Source, long p_Code, ResultSeverity p_Severity, string p_Message)
			: this(p_Severity, p_Severity == ResultSeverity.NoDataFound, p_Message)
		{
		}

		private Result(ResultSeverity p_Severity, bool p_NoDataFound, string p_Message)
		{
			m_Severity = p_Severity;
			m_NoDataFound = p_NoDataFound;
			Message = p_Message;
		}

		public string Message { get; private set; }

		public bool IsSuccess { get { return m_Severity != ResultSeverity.Error; } }

		public bool IsNoDataFound { get { return m_NoDataFound; } }

		public static Result operator +(Result p_Left, Result p_Right)
		{
			string message = string.Join(" ", new[] { p_Left.Message, p_Right.Message }.Where(m => !string.IsNullOrEmpty(m)));
			return new Result((ResultSeverity)Math.Max((int)p_Left.m_Severity, (int)p_Right.m_Severity),
				p_Left.m_NoDataFound || p_Right.m_NoDataFound, message.Length > 0 ? message : null);
		}
	}

	/// <summary>
	/// Common error codes.
	/// </summary>
	public static class Error
	{
		public const long FAILED_OPERATION = 3L;
	}

	/// <summary>
	/// The values that stand for "no value".
	/// </summary>
	public static class NullDefault
	{
		public const int IntDefault = 0;
		public const decimal DecimalDefault = 0m;
		public const string StringDefault = "";
		public const bool BoolDefault = false;
		public static readonly DateTime DateTimeDefault = DateTime.MinValue;
	}

	/// <summary>
	/// Lenient conversions: a value that does not convert gives the null default.
	/// </summary>
	public static class Converter
	{
		public static string CastToString(object p_Value)
		{
			return Convert.ToString(p_Value, CultureInfo.InvariantCulture) ?? NullDefault.StringDefault;
		}

		public static int CastToInt(object p_Value)
		{
			int value;
			return int.TryParse(CastToString(p_Value), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : NullDefault.IntDefault;
		}

		public static decimal ConvertToDecimal(object p_Value)
		{
			decimal value;
			return decimal.TryParse(CastToString(p_Value), NumberStyles.Number, CultureInfo.InvariantCulture, out value) ? value : NullDefault.DecimalDefault;
		}
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// The server application: string table, component factory and enumeration config.
	/// </summary>
	//---------------------------------------------------------------------
	public static class ServerApplication
	{
		public static readonly LocalStrings Strings = new LocalStrings();
		public static readonly EnumerationsConfig EnumerationsConfig = new EnumerationsConfig();

		/// <summary>
		/// Makes the component whose type has the moniker's full name.
		/// </summary>
		public static object NewComponent(string p_Moniker, User p_User)
		{
			return Activator.CreateInstance(BuildManager.GetType(p_Moniker, true));
		}
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// The project's string table (key=text lines, text with {0} places), read from the file
	/// that the StringTable setting names.
	/// </summary>
	//---------------------------------------------------------------------
	public class LocalStrings
	{
		private Dictionary<string, string> m_Table;

		private Dictionary<string, string> Table
		{
			get
			{
				return m_Table ?? (m_Table = File.ReadAllLines(HostingEnvironment.MapPath(ConfigurationManager.AppSettings["StringTable"]))
					.Where(line => line.Contains("=")).ToDictionary(line => line.Substring(0, line.IndexOf('=')), line => line.Substring(line.IndexOf('=') + 1)));
			}
		}

		/// <summary>
		/// The text of the key with its places filled; the key itself when the table lacks it.
		/// </summary>
		public string LoadLocalString(string p_Key, object p_Owner, params string[] p_Args)
		{
			string text;
			return Table.TryGetValue(p_Key, out text) ? string.Format(text, p_Args) : p_Key;
		}

		/// <summary>
		/// Puts the text of the key into p_Text; an error Result when the table lacks it.
		/// </summary>
		public Result LoadLocalString(ref string p_Text, object p_Owner, string p_Key)
		{
			Result result = Result.Success;

			if (Table.ContainsKey(p_Key))
			{
				p_Text = Table[p_Key];
			}
			else
			{
				result = new Result(this, Error.FAILED_OPERATION, ResultSeverity.Error, "String " + p_Key + " is not in the string table.");
			}

			return result;
		}
	}
}

namespace Welririx.Core.Configuration
{
	/// <summary>
	/// Gives the display text of an enumeration's values.
	/// </summary>
	public class EnumerationsConfig
	{
		public EnumerationUtil GetEnumerationUtil(Type p_Type)
		{
			return new EnumerationUtil(p_Type);
		}
	}

	public class EnumerationUtil
	{
		private readonly Type m_Type;

		public EnumerationUtil(Type p_Type)
		{
			m_Type = p_Type;
		}

		public string GetDisplayText(object p_Value)
		{
			return Enum.GetName(m_Type, p_Value);
		}
	}
}

namespace Welririx.Core.Business
{
	//---------------------------------------------------------------------
	/// <summary>
	/// An applet's components by ID, each made from its moniker.
	/// </summary>
	//---------------------------------------------------------------------
	public class ComponentList
	{
		private readonly Dictionary<string, object> m_Components = new Dictionary<string, object>();
		private readonly User m_User;

		public ComponentList(User p_User)
		{
			m_User = p_User;
		}

		public void Add(string p_Moniker, string p_Id)
		{
			m_Components[p_Id] = ServerApplication.NewComponent(p_Moniker, m_User);
		}

		public object GetByID(string p_Id)
		{
			object component;
			m_Components.TryGetValue(p_Id, out component);
			return component;
		}
	}
}

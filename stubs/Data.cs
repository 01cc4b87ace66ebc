// Stand-in for the maker's data layer (Welririx.Core.Data) over one SQLite file, standing in for the
// product's database server: the file is the one that the Database setting of web.config names.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Web.Hosting;
using Mono.Data.Sqlite;

namespace Welririx.Core.Data
{
	/// <summary>
	/// How an operative compares its column with its value.
	/// </summary>
	public enum ComparisonOperator { Equal }

	/// <summary>
	/// One condition of a load: "Table.Column" compared with a value.
	/// </summary>
	public class IDOperativeByCommonID
	{
		public IDOperativeByCommonID(string p_Module, string p_Column, ComparisonOperator p_Operator, object p_Value)
		{
			Column = p_Column;
			Value = p_Value;
		}

		public string Column { get; private set; }

		public object Value { get; private set; }
	}

	/// <summary>
	/// The conditions of a load, which become its WHERE clause.
	/// </summary>
	public class DBOperativeCollection : List<IDOperativeByCommonID>
	{
		/// <summary>
		/// The WHERE clause, its values added to p_Args as @p0, @p1, ...
		/// </summary>
		public string ToWhereClause(List<object> p_Args)
		{
			return string.Join(" AND ", this.Select(operative =>
			{
				p_Args.Add(operative.Value);
				return operative.Column + " = @p" + (p_Args.Count - 1);
			}));
		}
	}

	/// <summary>
	/// One row read, by column name.
	/// </summary>
	public class DBRow : Dictionary<string, object>
	{
		public T Get<T>(string p_Column)
		{
			object value = this[p_Column];
			if (value == null || value is DBNull)
			{
				return typeof(T) == typeof(DateTime) ? (T)(object)NullDefault.DateTimeDefault : default(T);
			}
			return typeof(T).IsEnum ? (T)Enum.Parse(typeof(T), value.ToString()) : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// Runs SQL with its values bound as @p0, @p1, ... (DateTime.MinValue is stored as NULL).
	/// </summary>
	public static class Database
	{
		public static List<DBRow> Query(string p_Sql, params object[] p_Args)
		{
			List<DBRow> rows = new List<DBRow>();
			using (SqliteConnection connection = Open())
			using (SqliteDataReader reader = Command(connection, p_Sql, p_Args).ExecuteReader())
			{
				while (reader.Read())
				{
					DBRow row = new DBRow();
					for (int i = 0; i < reader.FieldCount; i++)
					{
						row[reader.GetName(i)] = reader.GetValue(i);
					}
					rows.Add(row);
				}
			}
			return rows;
		}

		/// <summary>
		/// Runs a statement; returns the key of the row it inserted, if any.
		/// </summary>
		public static long Execute(string p_Sql, params object[] p_Args)
		{
			using (SqliteConnection connection = Open())
			{
				Command(connection, p_Sql, p_Args).ExecuteNonQuery();
				return (long)Command(connection, "SELECT last_insert_rowid()").ExecuteScalar();
			}
		}

		private static SqliteConnection Open()
		{
			SqliteConnection connection = new SqliteConnection("Data Source=" + HostingEnvironment.MapPath(ConfigurationManager.AppSettings["Database"]));
			connection.Open();
			return connection;
		}

		private static SqliteCommand Command(SqliteConnection p_Connection, string p_Sql, params object[] p_Args)
		{
			SqliteCommand command = new SqliteCommand(p_Sql, p_Connection);
			for (int i = 0; i < p_Args.Length; i++)
			{
				object value = p_Args[i];
				command.Parameters.AddWithValue("@p" + i, value is DateTime && (DateTime)value == NullDefault.DateTimeDefault ? DBNull.Value : value);
			}
			return command;
		}
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;
using NUnit.Framework;

namespace Welririx.Tests
{
	/// <summary>
	/// A browser on the started site (WX_URL): keeps the session, follows redirects, posts a page's form as its
	/// controls do when they raise a rule.
	/// </summary>
	public class Browser
	{
		/// <summary>
		/// With WX_URL unset, the site is taken to run on port 8091 of this machine.
		/// </summary>
		private static readonly string m_Site = Environment.GetEnvironmentVariable("WX_URL") ?? "http://127.0.0.1:8091";
		private readonly CookieContainer m_Cookies = new CookieContainer();
		/// <summary>
		/// The final address of the last response. Open must come before Raise, which reads this
		/// and Html and fails while they are null.
		/// </summary>
		private string m_Url;

		public string Html { get; private set; }

		/// <summary>
		/// Opens the applet for the account from the launcher.
		/// </summary>
		public string Open(string p_Applet, int p_Account)
		{
			// The launcher takes the post, then redirects to the applet's page or back to itself.
			// Only applets of Welririx.Billing can be opened this way.
			return Send(m_Site + "/Default.aspx", "account=" + p_Account + "&applet=Welririx.Billing." + p_Applet);
		}

		/// <summary>
		/// Clicks the control whose name ends with p_Source and raises p_Rule, after setting the fields (name ending, value) given.
		/// </summary>
		public string Raise(string p_Rule, string p_Source, params string[] p_Fields)
		{
			// p_Rule and p_Source go into the pattern unescaped, so they match as regular
			// expressions. The source must end with p_Source right before its closing quote, and
			// the first match on the page is used.
			Match raise = Regex.Match(Html, "wxRaise\\('" + p_Rule + "','([^']*" + p_Source + ")'\\)");
			Assert.That(raise.Success, "Nothing on the page raises " + p_Rule + " from " + p_Source + ".");
			string source = raise.Groups[1].Value;

			Dictionary<string, string> form = Form();
			// A radio button is clicked by posting its group name with its own name as the value.
			Match radio = Regex.Match(Html, "name=\"([^\"]*)\" value=\"" + Regex.Escape(source) + "\"");
			if (radio.Success)
			{
				form[radio.Groups[1].Value] = source;
			}
			Match checkBox = Regex.Match(Html, "type=\"checkbox\" id=\"[^\"]*\" name=\"" + Regex.Escape(source) + "\"( checked)?");
			// A click flips a check box: a checked one is dropped from the form, and an unchecked
			// one is posted as "on".
			if (checkBox.Success && !form.Remove(source))
			{
				form[source] = "on";
			}
			// p_Fields holds name endings and values in pairs, so an odd count throws. The name
			// found may carry a prefix ending in "$".
			for (int i = 0; i < p_Fields.Length; i += 2)
			{
				form[Regex.Match(Html, "name=\"([^\"]*\\$" + p_Fields[i] + "|" + p_Fields[i] + ")\"").Groups[1].Value] = p_Fields[i + 1];
			}
			// These are set last, so no page field of the same name can replace them.
			form["__RULE"] = p_Rule;
			form["__SOURCE"] = source;

			return Send(m_Url, string.Join("&", form.Select(field => Uri.EscapeDataString(field.Key) + "=" + Uri.EscapeDataString(field.Value))));
		}

		/// <summary>
		/// The attributes of the input or select whose name ends with p_Name.
		/// </summary>
		public Dictionary<string, string> Field(string p_Name)
		{
			// The first input or select wins whose name is p_Name, alone or after a prefix ending
			// in "$".
			Match field = Regex.Match(Html, "<(input|select) [^>]*name=\"([^\"]*\\$)?" + p_Name + "\"[^>]*>");
			Assert.That(field.Success, p_Name + " is not on the page.");
			return Attributes(field.Value);
		}

		/// <summary>
		/// What the page's form posts: the enabled fields, checked boxes, selected options.
		/// </summary>
		private Dictionary<string, string> Form()
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (Match input in Regex.Matches(Html, "<input [^>]*>"))
			{
				Dictionary<string, string> field = Attributes(input.Value);
				// As a browser does, this leaves out disabled fields and unchecked radio buttons
				// and check boxes. An unchecked input with no type attribute throws here.
				if (field.ContainsKey("name") && !field.ContainsKey("disabled") && (field.ContainsKey("checked") || !Regex.IsMatch(field["type"], "radio|checkbox")))
				{
					// A checked box with no value posts "on", as browsers do.
					form[field["name"]] = field.ContainsKey("value") ? field["value"] : field["type"] == "checkbox" ? "on" : "";
				}
			}
			// Without RegexOptions.Singleline, a select whose tags span lines is not matched. With
			// no option selected, the first option's value is posted, as browsers do.
			foreach (Match select in Regex.Matches(Html, "<select ([^>]*)>(.*?)</select>"))
			{
				Dictionary<string, string> field = Attributes(select.Groups[1].Value);
				Match option = Regex.Match(select.Groups[2].Value, "<option value=\"([^\"]*)\" selected");
				if (!field.ContainsKey("disabled"))
				{
					form[field["name"]] = (option.Success ? option : Regex.Match(select.Groups[2].Value, "<option value=\"([^\"]*)\"")).Groups[1].Value;
				}
			}
			return form;
		}

		private static Dictionary<string, string> Attributes(string p_Tag)
		{
			// Only name="value" attributes are read, so a bare disabled or checked is missed. A
			// repeated attribute keeps its first value.
			return Regex.Matches(p_Tag, "([\\w-]+)=\"([^\"]*)\"").Cast<Match>().GroupBy(a => a.Groups[1].Value)
				.ToDictionary(a => a.Key, a => WebUtility.HtmlDecode(a.First().Groups[2].Value));
		}

		private string Send(string p_Url, string p_Body)
		{
			// Every request is a POST. The shared cookie container keeps one session across
			// requests and across the redirects that HttpWebRequest follows itself.
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(p_Url);
			request.CookieContainer = m_Cookies;
			request.Method = "POST";
			request.ContentType = "application/x-www-form-urlencoded";
			byte[] body = Encoding.UTF8.GetBytes(p_Body);
			request.GetRequestStream().Write(body, 0, body.Length);

			using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
			using (StreamReader reader = new StreamReader(response.GetResponseStream()))
			{
				// ResponseUri is the address after redirects, so later Raise calls post to the
				// page now shown.
				m_Url = response.ResponseUri.ToString();
				return Html = reader.ReadToEnd();
			}
		}
	}

	/// <summary>
	/// The started site's database (WX_DB).
	/// </summary>
	public static class Db
	{
		public static string Execute(string p_Sql)
		{
			// WX_DB must name the file the started site reads. Otherwise Reset and the checks work
			// on another database.
			using (SqliteConnection connection = new SqliteConnection("Data Source=" + Environment.GetEnvironmentVariable("WX_DB")))
			{
				connection.Open();
				// This is the first column of the first row; no row gives an empty string.
				return Convert.ToString(new SqliteCommand(p_Sql, connection).ExecuteScalar());
			}
		}
	}

	/// <summary>
	/// A test on the site: a new browser, and the sample data that tests change put back.
	/// </summary>
	public abstract class SiteTest
	{
		protected Browser Browser;

		/// <summary>
		/// This runs before every test, because tests share one database and run in any order. A
		/// new Browser starts a new session.
		/// </summary>
		[SetUp]
		public void Reset()
		{
			Browser = new Browser();
			// This puts back the rights, setup row and switches that tests remove, and the bank
			// fields that tests change. It restores direct debit 2 as the update tests read it and
			// deletes the direct debits that tests save.
			Db.Execute("INSERT OR IGNORE INTO UserRight VALUES (29280), (35582), (35583), (35593), (35594);" +
				"INSERT OR REPLACE INTO DirectDebitSetup VALUES (1, 5, 15, 21, 0);" +
				"UPDATE FeatureSwitch SET IsActivated = 1;" +
				"UPDATE IdentityBanking SET BankAccountNumber = '55554444' WHERE IdentityBankingKey = 23;" +
				"UPDATE IdentityBanking SET BankCity = 'Springfield', DirectDebitTransmitDate = '2026-01-05' WHERE IdentityBankingKey = 21;" +
				"UPDATE IdentityBanking SET DirectDebitTransmitDate = '2026-03-01' WHERE IdentityBankingKey = 22;" +
				"DELETE FROM AccountDirectDebit WHERE AccountDirectDebitKey <> 2;" +
				"UPDATE AccountDirectDebit SET IdentityBankingKey = 21, DirectDebitCycle = 15, TransmitDate = '2026-01-05', EffectiveDate = '2026-01-10', " +
				"ExpireDate = NULL, ExpireReason = NULL, IncludeDonation = 0, DonationAmount = 0 WHERE AccountDirectDebitKey = 2;");
		}
	}
}

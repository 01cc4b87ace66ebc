// Stand-in for the product's account screen (the host's part only): opens an applet for an account key, as
// another applet opens it with InitView, and shows what came back or how the applet's window closed.
using System;
using System.Web;
using Welririx.Core;

namespace Welririx.UI.Web
{
	/// <summary>
	/// The launcher page, Default.aspx.
	/// </summary>
	public class Launcher : System.Web.UI.Page
	{
		protected string MessageHtml;

		protected override void OnLoad(EventArgs e)
		{
			if (Request.HttpMethod == "POST")
			{
				ChildVisualApplet.Stack.Clear();
				Result result = ChildVisualApplet.Open(Request.Form["applet"], null, new object[] { Converter.CastToInt(Request.Form["account"]) });
				if (!result.IsSuccess || result.IsNoDataFound)
				{
					ChildVisualApplet.Messages.Add((result.IsNoDataFound ? "No data found. " : "Failed. ") + result.Message);
				}
				Response.Redirect(ChildVisualApplet.Redirect ?? ChildVisualApplet.LauncherUrl);
			}

			MessageHtml = ChildVisualApplet.TakeMessagesHtml() +
				(Request.QueryString["closed"] != null ? "<p class=\"closed\">Closed with " + HttpUtility.HtmlEncode(Request.QueryString["closed"]) + "</p>" : "");
			base.OnLoad(e);
		}
	}
}

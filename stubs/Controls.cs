// Stand-in for the maker's web controls (Welririx.UI.Web.Controls), on System.Web's own controls: the applet
// page, the controls that raise rules (each posts back naming its rule and itself), bound controls that name a
// component and a property, the page commands and DynamicGUI.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
	//---------------------------------------------------------------------
	/// <summary>
	/// An applet's page: shows the applet on top of the session's stack.
	/// </summary>
	//---------------------------------------------------------------------
	public class Page : System.Web.UI.Page
	{
		private const string m_Script = "<input type=\"hidden\" name=\"__RULE\" /><input type=\"hidden\" name=\"__SOURCE\" />" +
			"<script>function wxRaise(r,s){var f=document.forms[0];f.__RULE.value=r;f.__SOURCE.value=s;f.submit();}</script>";

		private ChildVisualApplet m_Applet;
		private bool m_Redirected;

		/// <summary>
		/// Runs the command on the screen now, and again on each rebuild when a rule gave it.
		/// </summary>
		public Result AddCommand(PageCommand p_Command)
		{
			ChildVisualApplet applet = m_Applet;
			p_Command.Execute(this);
			applet.AddEffect(() => p_Command.Execute(applet.Page));
			return Result.Success;
		}

		protected override void OnPreRender(EventArgs e)
		{
			m_Applet = ChildVisualApplet.Top;
			string url = ChildVisualApplet.LauncherUrl;

			if (m_Applet != null)
			{
				Result result = m_Applet.Show(this, Request.HttpMethod == "POST" ? Request.Form : null);
				if (!result.IsSuccess)
				{
					ChildVisualApplet.Messages.Add(result.Message);
				}
				url = ChildVisualApplet.Redirect;
			}

			if (url != null)
			{
				m_Redirected = true;
				Response.Redirect(url, false);
				Context.ApplicationInstance.CompleteRequest();
			}
			else
			{
				Form.Controls.AddAt(0, new LiteralControl("<h1>" + HttpUtility.HtmlEncode(m_Applet.Title) + "</h1>" + ChildVisualApplet.TakeMessagesHtml() + m_Script));
				base.OnPreRender(e);
			}
		}

		protected override void Render(HtmlTextWriter writer)
		{
			if (!m_Redirected)
			{
				base.Render(writer);
			}
		}

		/// <summary>
		/// The control with that ID or unique name.
		/// </summary>
		internal Control Find(string p_Name)
		{
			return All(this).FirstOrDefault(control => control.ID == p_Name || control.UniqueID == p_Name);
		}

		internal static IEnumerable<Control> All(Control p_Root)
		{
			return new[] { p_Root }.Concat(p_Root.Controls.Cast<Control>().SelectMany(All));
		}

	}

	/// <summary>
	/// The attributes that the controls render.
	/// </summary>
	internal static class Markup
	{
		/// <summary>
		/// The attribute that raises the rule, with the control as its source.
		/// </summary>
		internal static string Raise(string p_Event, string p_Rule, Control p_Control)
		{
			return string.IsNullOrEmpty(p_Rule) ? "" : " " + p_Event + "=\"wxRaise('" + p_Rule + "','" + p_Control.UniqueID + "')\"";
		}

		internal static string Disabled(WebControl p_Control)
		{
			return p_Control.Enabled ? "" : " disabled=\"disabled\"";
		}
	}

	/// <summary>
	/// A control whose value can be posted and bound to a component's property.
	/// </summary>
	public interface IValueControl
	{
		string ComponentID { get; set; }

		string Property { get; set; }

		object Value { get; set; }
	}

	public class GroupArea : Panel
	{
	}

	public class NavigationBar : Panel
	{
	}

	public class UserControlContainer : Panel
	{
	}

	/// <summary>
	/// A text box whose DataType ("Date", "Decimal" or text) gives its value's type.
	/// </summary>
	public class EditBox : TextBox, IValueControl
	{
		public string ComponentID { get; set; }

		public string Property { get; set; }

		public string DataType { get; set; }

		public bool Required { get; set; }

		public string Left { get; set; }

		public object Value
		{
			get
			{
				if (DataType == "Date")
				{
					return Text.Length == 0 ? NullDefault.DateTimeDefault : DateTime.Parse(Text, CultureInfo.InvariantCulture);
				}
				if (DataType == "Decimal")
				{
					return Text.Length == 0 ? NullDefault.DecimalDefault : decimal.Parse(Text, CultureInfo.InvariantCulture);
				}
				return Text;
			}
			set
			{
				Text = value is DateTime ? ((DateTime)value == NullDefault.DateTimeDefault ? "" : ((DateTime)value).ToString("yyyy-MM-dd"))
					: Convert.ToString(value, CultureInfo.InvariantCulture);
			}
		}
	}

	public class CheckBox : System.Web.UI.WebControls.CheckBox, IValueControl
	{
		public string ComponentID { get; set; }

		public string Property { get; set; }

		public string RuleId { get; set; }

		public object Value
		{
			get { return Checked; }
			set { Checked = Convert.ToBoolean(value); }
		}

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<input type=\"checkbox\" id=\"{0}\" name=\"{1}\"{2}{3}{4} /><label for=\"{0}\">{5}</label>", ClientID, UniqueID,
				Checked ? " checked=\"checked\"" : "", Markup.Disabled(this), Markup.Raise("onclick", RuleId, this), HttpUtility.HtmlEncode(Text));
		}
	}

	/// <summary>
	/// A radio button; its group is GroupName, its value its unique name.
	/// </summary>
	public class RadioButton : System.Web.UI.WebControls.RadioButton
	{
		public string SelectRuleId { get; set; }

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<input type=\"radio\" id=\"{0}\" name=\"{1}\" value=\"{2}\"{3}{4} /><label for=\"{0}\">{5}</label><br />", ClientID, GroupName,
				UniqueID, Checked ? " checked=\"checked\"" : "", Markup.Raise("onclick", SelectRuleId, this), HttpUtility.HtmlEncode(Text));
		}
	}

	/// <summary>
	/// A label, or a link that raises its rule.
	/// </summary>
	public class Label : System.Web.UI.WebControls.Label
	{
		public string RuleId { get; set; }

		protected override void Render(HtmlTextWriter writer)
		{
			if (string.IsNullOrEmpty(RuleId))
			{
				base.Render(writer);
			}
			else
			{
				writer.Write("<a href=\"javascript:void(0)\" id=\"{0}\" title=\"{1}\"{2}>{3}</a>", ClientID, HttpUtility.HtmlAttributeEncode(ToolTip),
					Markup.Raise("onclick", RuleId, this), HttpUtility.HtmlEncode(Text));
			}
		}
	}

	public class Button : System.Web.UI.WebControls.Button
	{
		public string RuleId { get; set; }

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<input type=\"button\" id=\"{0}\" value=\"{1}\"{2}{3} />", ClientID, HttpUtility.HtmlAttributeEncode(Text),
				Markup.Disabled(this), Markup.Raise("onclick", RuleId, this));
		}
	}

	public class DropDownItem
	{
		public DropDownItem(string p_Text, string p_Value, string p_Image)
		{
			Text = p_Text;
			Value = p_Value;
		}

		public string Text { get; private set; }

		public string Value { get; private set; }
	}

	/// <summary>
	/// A drop-down list; its value is the selected item's value.
	/// </summary>
	public class DropDownBox : WebControl, IValueControl
	{
		public DropDownBox()
		{
			Items = new List<DropDownItem>();
		}

		public List<DropDownItem> Items { get; private set; }

		public string SelectedValue { get; set; }

		public string ComponentID { get; set; }

		public string Property { get; set; }

		public string RuleId { get; set; }

		public object Value
		{
			get { return SelectedValue ?? Items.Select(item => item.Value).FirstOrDefault(); }
			set { SelectedValue = Convert.ToString(value, CultureInfo.InvariantCulture); }
		}

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<select id=\"{0}\" name=\"{1}\"{2}{3}>", ClientID, UniqueID, Markup.Disabled(this), Markup.Raise("onchange", RuleId, this));
			foreach (DropDownItem item in Items)
			{
				writer.Write("<option value=\"{0}\"{1}>{2}</option>", HttpUtility.HtmlAttributeEncode(item.Value),
					item.Value == SelectedValue ? " selected=\"selected\"" : "", HttpUtility.HtmlEncode(item.Text));
			}
			writer.Write("</select>");
		}
	}

	#region Commands

	/// <summary>
	/// A change to the screen that the page runs.
	/// </summary>
	public abstract class PageCommand
	{
		internal abstract void Execute(Page p_Page);
	}

	/// <summary>
	/// Sets an attribute of a control; "enabled" is the one there is.
	/// </summary>
	public class CmdSetControlAttribute : PageCommand
	{
		private readonly string m_Name, m_Attribute;
		private readonly object m_Value;

		public CmdSetControlAttribute(string p_Name, string p_Attribute, object p_Value)
		{
			m_Name = p_Name;
			m_Attribute = p_Attribute;
			m_Value = p_Value;
		}

		internal override void Execute(Page p_Page)
		{
			WebControl control = p_Page.Find(m_Name) as WebControl;
			if (control != null && m_Attribute == "enabled")
			{
				control.Enabled = Convert.ToBoolean(m_Value);
			}
		}
	}

	/// <summary>
	/// Shows or hides a button of the page.
	/// </summary>
	public class CmdSetInternalButtonVisible : PageCommand
	{
		private readonly string m_Name;
		private readonly bool m_Visible;

		public CmdSetInternalButtonVisible(string p_Name, bool p_Visible)
		{
			m_Name = p_Name;
			m_Visible = p_Visible;
		}

		internal override void Execute(Page p_Page)
		{
			Control control = p_Page.Find(m_Name);
			if (control != null)
			{
				control.Visible = m_Visible;
			}
		}
	}

	/// <summary>
	/// The kinds and buttons of message boxes.
	/// </summary>
	public class CmdShowMessageBox
	{
		public enum MessageBoxType { OKOnly, Information, Custom }

		public enum MessageBoxButton { OK }
	}

	#endregion

	//---------------------------------------------------------------------
	/// <summary>
	/// Adds controls to a group area at run time, under the parent last set.
	/// </summary>
	//---------------------------------------------------------------------
	public class DynamicGUI
	{
		public enum ControlAlignment { Default, TopLeft }

		private readonly GroupArea m_Area;
		private Control m_Parent;

		public DynamicGUI(GroupArea p_Area)
		{
			m_Area = p_Area;
			m_Parent = p_Area;
		}

		public void SetParent(string p_Id)
		{
			m_Parent = Page.All(m_Area).First(control => control.ID == p_Id);
		}

		/// <summary>
		/// A block, led by its image, that the controls added under it fill.
		/// </summary>
		public Result AddTextTemplate(string p_Id, string p_Template, int p_Width, bool p_NewLine, string p_Image)
		{
			Panel template = new Panel { ID = p_Id, Width = Unit.Pixel(p_Width) };
			template.Controls.Add(new Image { ImageUrl = p_Image });
			return Add(template, false);
		}

		public Result AddLabel(Label p_Label, ControlAlignment p_Alignment, bool p_NewLine = true)
		{
			return Add(p_Label, p_NewLine);
		}

		/// <summary>
		/// A label, or a link that raises p_RuleId.
		/// </summary>
		public Result AddLabel(string p_Id, string p_Text, string p_RuleId, bool p_IsLink, ControlAlignment p_Alignment, bool p_NewLine,
			int p_Width = 0, string p_ToolTip = null)
		{
			Label label = new Label { ID = p_Id, Text = p_Text, RuleId = p_IsLink ? p_RuleId : null, ToolTip = p_ToolTip };
			if (p_Width > 0)
			{
				label.Width = Unit.Pixel(p_Width);
			}
			return Add(label, p_NewLine);
		}

		/// <summary>
		/// A radio button; those of one area form one group.
		/// </summary>
		public Result AddRadioButton(RadioButton p_RadioButton)
		{
			p_RadioButton.GroupName = m_Area.UniqueID;
			return Add(p_RadioButton, false);
		}

		private Result Add(Control p_Control, bool p_NewLine)
		{
			m_Parent.Controls.Add(p_Control);
			if (p_NewLine)
			{
				m_Parent.Controls.Add(new LiteralControl("<br />"));
			}
			return Result.Success;
		}
	}
}

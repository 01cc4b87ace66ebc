// Stand-in for the maker's applet framework (Welririx.UI.Web): the applets live in the session on a stack of
// open modal windows; each request to an applet's page rebuilds its screen, takes the posted values, runs the
// rule that the postback names and renders or sends the browser to the next page.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Compilation;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using CheckBox = Welririx.UI.Web.Controls.CheckBox;
using Page = Welririx.UI.Web.Controls.Page;
using RadioButton = Welririx.UI.Web.Controls.RadioButton;

namespace Welririx.UI.Web.Events
{
	/// <summary>
	/// Called on the opener when a child applet closes, with the close parameter.
	/// </summary>
	public delegate Result EventDelegate(params object[] p_params);
}

namespace Welririx.UI.Web
{
	/// <summary>
	/// The context of the rule being run.
	/// </summary>
	public class VisualContext
	{
		/// <summary>
		/// The unique name of the control that raised the rule.
		/// </summary>
		public string SourceID { get; internal set; }
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// An applet shown in a modal window of its own.
	/// </summary>
	//---------------------------------------------------------------------
	public abstract class ChildVisualApplet
	{
		private const string m_Session_Stack = "Welririx.Applets",
			m_Session_Messages = "Welririx.Messages",
			m_Item_Redirect = "Welririx.Redirect";

		private readonly Hashtable m_State = new Hashtable();
		private readonly List<Action> m_Effects = new List<Action>();
		private EventDelegate m_OnClose;
		private bool m_InRule;

		protected ChildVisualApplet()
		{
			CompList = new ComponentList(CurrentUser);
			VContext = new VisualContext();
		}

		public ComponentList CompList { get; private set; }

		public User CurrentUser { get { return User.Current; } }

		public VisualContext VContext { get; private set; }

		public Page Page { get; private set; }

		/// <summary>
		/// The page the applet shows now and its window's title.
		/// </summary>
		internal string Url { get; private set; }

		internal string Title { get; private set; }

		protected abstract string PageUrl { get; }

		/// <summary>
		/// The folder of the applets' pages, from the PagePath setting.
		/// </summary>
		protected string PagePath
		{
			get { return VirtualPathUtility.ToAbsolute(ConfigurationManager.AppSettings["PagePath"]); }
		}

		#region Host

		/// <summary>
		/// The open applets of the session, the opener below its child.
		/// </summary>
		internal static List<ChildVisualApplet> Stack
		{
			get { return SessionList<ChildVisualApplet>(m_Session_Stack); }
		}

		/// <summary>
		/// The messages not shown yet.
		/// </summary>
		internal static List<string> Messages
		{
			get { return SessionList<string>(m_Session_Messages); }
		}

		/// <summary>
		/// Where the browser goes after this request, if anywhere.
		/// </summary>
		internal static string Redirect
		{
			get { return HttpContext.Current.Items[m_Item_Redirect] as string; }
			private set { HttpContext.Current.Items[m_Item_Redirect] = value; }
		}

		internal static ChildVisualApplet Top
		{
			get { return Stack.LastOrDefault(); }
		}

		internal static string LauncherUrl
		{
			get { return VirtualPathUtility.ToAbsolute("~/Default.aspx"); }
		}

		private static List<T> SessionList<T>(string p_Key)
		{
			List<T> list = HttpContext.Current.Session[p_Key] as List<T>;
			if (list == null)
			{
				HttpContext.Current.Session[p_Key] = list = new List<T>();
			}
			return list;
		}

		/// <summary>
		/// The messages as HTML, once.
		/// </summary>
		internal static string TakeMessagesHtml()
		{
			string html = string.Concat(Messages.Select(message => "<p class=\"message\">" + HttpUtility.HtmlEncode(message) + "</p>"));
			Messages.Clear();
			return html;
		}

		/// <summary>
		/// Creates the applet by its type name, calls SetDefaultValues and InitView; an applet that opened no
		/// window is dropped.
		/// </summary>
		internal static Result Open(string p_TypeName, EventDelegate p_OnClose, object[] p_Args)
		{
			Result result = Result.Success;

			ChildVisualApplet applet = (ChildVisualApplet)Activator.CreateInstance(BuildManager.GetType(p_TypeName, true));
			applet.m_OnClose = p_OnClose;
			Stack.Add(applet);

			result += applet.SetDefaultValues();
			if (result.IsSuccess)
			{
				result += (Result)applet.GetType().GetMethod("InitView").Invoke(applet, p_Args);
			}
			if (applet.Url == null)
			{
				Stack.Remove(applet);
			}

			return result;
		}

		/// <summary>
		/// One request to the applet's page: rebuild the screen, put back what earlier rules did to it, take the
		/// posted values, run the rule the postback names.
		/// </summary>
		internal Result Show(Page p_Page, NameValueCollection p_Form)
		{
			Result result = Result.Success;

			Page = p_Page;
			Bind(p_Page);
			result += InitialLoad();
			m_Effects.ForEach(effect => effect());

			if (p_Form != null)
			{
				LoadPostedValues(p_Form);

				string rule = p_Form["__RULE"];
				if (!string.IsNullOrEmpty(rule))
				{
					VContext.SourceID = p_Form["__SOURCE"];
					m_InRule = true;
					try
					{
						result += GetType().GetMethod(rule).Invoke(this, null) as Result ?? Result.Success;
					}
					finally
					{
						m_InRule = false;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Keeps what a rule does to the screen, to put it back on each rebuild until the page changes.
		/// </summary>
		internal void AddEffect(Action p_Effect)
		{
			if (m_InRule)
			{
				m_Effects.Add(p_Effect);
			}
		}

		private void LoadPostedValues(NameValueCollection p_Form)
		{
			foreach (Control control in Page.All(Page).Where(c => c.Visible && (!(c is WebControl) || ((WebControl)c).Enabled)))
			{
				if (control is RadioButton)
				{
					((RadioButton)control).Checked = p_Form[((RadioButton)control).GroupName] == control.UniqueID;
				}
				else if (control is CheckBox)
				{
					((CheckBox)control).Checked = p_Form[control.UniqueID] != null;
				}
				else if (control is IValueControl && p_Form[control.UniqueID] != null)
				{
					((IValueControl)control).Value = p_Form[control.UniqueID];
				}
			}
		}

		#endregion

		#region Lifecycle and state

		protected virtual Result SetDefaultValues()
		{
			return Result.Success;
		}

		protected virtual Result InitialLoad()
		{
			return Result.Success;
		}

		protected virtual void CleanUpStateSettings()
		{
			m_State.Clear();
		}

		protected void SaveStateValue(string p_Key, object p_Value)
		{
			m_State[p_Key] = p_Value;
		}

		protected object GetStateValue(string p_Key)
		{
			return m_State[p_Key];
		}

		protected void ClearStateValue(string p_Key)
		{
			m_State.Remove(p_Key);
		}

		protected object NewComponent(string p_Moniker, User p_User)
		{
			return ServerApplication.NewComponent(p_Moniker, p_User);
		}

		#endregion

		#region Windows and navigation

		protected Result OpenModalWindow(string p_Url, int p_Width, int p_Height, string p_Title)
		{
			Title = p_Title;
			return SetViewPage(p_Url);
		}

		protected Result SetViewPage(string p_Url)
		{
			Url = Redirect = p_Url;
			m_Effects.Clear();
			return Result.Success;
		}

		/// <summary>
		/// Closes the window: the browser goes back to the opener, whose close delegate gets p_Param, or to the launcher.
		/// </summary>
		protected Result CloseModalView(bool p_Refresh, string p_Param)
		{
			Result result = Result.Success;

			CleanUpStateSettings();
			Stack.Remove(this);
			Redirect = Top != null ? Top.Url : LauncherUrl + "?closed=" + p_Param;

			if (m_OnClose != null)
			{
				result += m_OnClose(p_Param);
			}

			return result;
		}

		protected Result CallChildApplet(string p_TypeName, EventDelegate p_OnClose, params object[] p_Args)
		{
			return Open(p_TypeName, p_OnClose, p_Args);
		}

		protected Result OpenMessageBox(string p_Text, CmdShowMessageBox.MessageBoxType p_Type)
		{
			return OpenMessageBox(p_Text, p_Type, null, null, 0, 0, false, null);
		}

		protected Result OpenMessageBox(string p_Text, CmdShowMessageBox.MessageBoxType p_Type, string p_Title, string p_Image,
			int p_Width, int p_Height, bool p_ShowTitle, string p_Rule, params CmdShowMessageBox.MessageBoxButton[] p_Buttons)
		{
			Messages.Add(string.IsNullOrEmpty(p_Title) ? p_Text : p_Title + ": " + p_Text);
			return Result.Success;
		}

		#endregion

		#region Controls

		/// <summary>
		/// Loads the user control into the container and binds its controls.
		/// </summary>
		protected Result SwapView(string p_Container, string p_Path)
		{
			Result result = Result.Success;

			Control container = FindControl(p_Container);
			if (container != null)
			{
				Control view = Page.LoadControl(p_Path);
				container.Controls.Clear();
				container.Controls.Add(view);
				Bind(view);
			}
			else
			{
				result = new Result(this, Error.FAILED_OPERATION, ResultSeverity.Error, p_Container + " is not found in SwapView().");
			}

			return result;
		}

		/// <summary>
		/// The control with that ID or unique name.
		/// </summary>
		protected Control FindControl(string p_Name)
		{
			return Page == null ? null : Page.Find(p_Name);
		}

		protected string GetDecoratedName(string p_Id)
		{
			Control control = FindControl(p_Id);
			return control != null ? control.UniqueID : p_Id;
		}

		protected object GetControlValueContaining(string p_Name)
		{
			IValueControl control = FindControl(p_Name) as IValueControl;
			return control != null ? control.Value : null;
		}

		protected T GetControlValueContaining<T>(string p_Name)
		{
			return (T)GetControlValueContaining(p_Name);
		}

		protected object GetControlValContaining(string p_Name)
		{
			return GetControlValueContaining(p_Name);
		}

		protected Result SetControlValueContaining(string p_Name, object p_Value)
		{
			Result result = Result.Success;

			IValueControl control = FindControl(p_Name) as IValueControl;
			if (control != null)
			{
				control.Value = p_Value;
				AddEffect(() => SetControlValueContaining(p_Name, p_Value));
			}
			else
			{
				result = new Result(this, Error.FAILED_OPERATION, ResultSeverity.Error, p_Name + " is not found in SetControlValueContaining().");
			}

			return result;
		}

		/// <summary>
		/// Checks each bound control's value; shows a message and returns false on the first bad one, else writes
		/// the values into their components.
		/// </summary>
		protected bool ValidatePageControls()
		{
			List<KeyValuePair<IValueControl, object>> values = new List<KeyValuePair<IValueControl, object>>();

			foreach (IValueControl control in Page.All(Page).OfType<IValueControl>().Where(c => !string.IsNullOrEmpty(c.ComponentID)))
			{
				try
				{
					EditBox editBox = control as EditBox;
					if (editBox != null && editBox.Required && editBox.Text.Trim().Length == 0)
					{
						throw new FormatException();
					}
					Type type = Property(control).PropertyType;
					values.Add(new KeyValuePair<IValueControl, object>(control, type.IsEnum ? Enum.Parse(type, Converter.CastToString(control.Value))
						: Convert.ChangeType(control.Value, type, CultureInfo.InvariantCulture)));
				}
				catch (Exception)
				{
					OpenMessageBox("The value of " + ((Control)control).ID + " is not valid.", CmdShowMessageBox.MessageBoxType.OKOnly);
					return false;
				}
			}

			values.ForEach(value => Property(value.Key).SetValue(CompList.GetByID(value.Key.ComponentID), value.Value, null));
			return true;
		}

		/// <summary>
		/// Each bound control under p_Root takes its component's value.
		/// </summary>
		private void Bind(Control p_Root)
		{
			foreach (IValueControl control in Page.All(p_Root).OfType<IValueControl>().Where(c => !string.IsNullOrEmpty(c.ComponentID)))
			{
				control.Value = Property(control).GetValue(CompList.GetByID(control.ComponentID), null);
			}
		}

		private PropertyInfo Property(IValueControl p_Control)
		{
			return CompList.GetByID(p_Control.ComponentID).GetType().GetProperty(p_Control.Property);
		}

		#endregion
	}
}

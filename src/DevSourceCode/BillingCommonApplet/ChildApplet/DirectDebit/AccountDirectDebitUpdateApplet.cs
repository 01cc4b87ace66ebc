/*
 * Runs a modal, two-screen flow for viewing or editing one account's direct debit settings.
 * SetDefaultValues registers the AccountDirectDebit and AccountContactCollection components in
 * CompList. InitView then loads AccountDirectDebit for the account, chooses VIEW or UPDATE mode
 * from the user's rights, stores the mode and the current page in state, and opens the update
 * screen. InitialLoad reads the stored page and renders either the bank account picker or the
 * update screen, each built as dynamic controls inside the gaMain group area. Event handlers move
 * between the screens through SetCurrentPage, change the chosen bank record, open child applets to
 * add or edit bank accounts, and save through Update before closing the modal with "Refresh".
 */
using System;
using System.Collections;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Configuration;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Resources;
using System.ServiceModel;
using Control = System.Web.UI.Control;
using Unit = System.Web.UI.WebControls.Unit;

namespace Welririx.Billing
{
	/// <summary>
	/// AccountDirectDebitUpdateApplet allows user to update Account Direct Debit information.
	/// </summary>
	public class AccountDirectDebitUpdateApplet : ChildVisualApplet
    {
        /// <summary>
        /// Both InitView branches open this URL, so the modal starts on the update screen. The bank
        /// account picker is reached only through SetCurrentPage, which changes the view with
        /// SetViewPage instead of this property.
        /// </summary>
        protected override string PageUrl
        {
            get
            {
                return PagePath + "/" + m_Page_Update;
            }
        }
        #region Constants

        // Applet controls and translatable display strings

        private const int m_Width = 330;

        // GroupArea used for display in Screen Select Bank Account and Update Bank Account Information 
        private const string m_MainGroupArea = "gaMain";

        // Error display strings
        private const string m_Msg_NoContact = "NoAccountContact";
        /// <summary>
        /// These are string table keys passed to DisplayMessage. NoBankingInfo appears when the
        /// account's chosen banking key is 1 or less, and NoAccountContact when the picker finds no
        /// contacts.
        /// </summary>
        private const string m_Msg_NoBankingInfo = "NoBankingInfo";

        // Route page
        private const string m_Sate_CurrentPage = "Current Page";
        /// <summary>
        /// The page names stored under m_Sate_CurrentPage. InitialLoad matches the stored value
        /// against exactly these two strings to pick a screen, so any other stored value renders
        /// neither screen.
        /// </summary>
        private const string m_Page_Update = "AccountDirectDebitSignupScreenTwo.aspx";
        private const string m_Page_SelectBankAccount = "AccountDirectDebitSignupScreenOne.aspx";

		// Monikers and Displaynames
		private const string m_Moniker_AccountDirectDebit = "Welririx.Billing.AccountDirectDebit";
		/// <summary>
		/// The CompId strings are the lookup IDs used with CompList.GetByID. SetDefaultValues
		/// registers each moniker under its ID, and every handler fetches the shared instance by
		/// that ID.
		/// </summary>
		private const string m_CompId_AccountDirectDebit = "AccountDirectDebit";

		private const string m_Moniker_AccountContactCollection = "Welririx.Billing.AccountContactCollection";
		private const string m_CompId_AccountContactCollection = "AccountContactCollection";

        /// <summary>
        /// These monikers are passed to NewComponent to create fresh banking objects for each
        /// contact and for the update screen. The objects are not added to CompList, so they do not
        /// outlive the render.
        /// </summary>
        private const string m_Moniker_IdentityBankingCollection = "Welririx.Resources.IdentityBankingCollection";
        private const string m_Moniker_IdentityBanking = "Welririx.Resources.IdentityBanking";

        // Access Rights
        private const int ACCESSID_DIRECTDEBITUPDATE = 35594;
        /// <summary>
        /// Checked through CurrentUser.HasAccess. The two direct debit rights decide the mode in
        /// InitView, and the two bank rights decide which bank account links are drawn.
        /// </summary>
        private const int ACCESSID_DIRECTDEBITVIEW = 35593;
        private const int ACCESSID_UPDATEBANK = 35583;
        private const int ACCESSID_ADDBANK = 35582;

        // State Values
        private const string STATE_DIRECTDEBIT = "DirectDebitViewUpdate";
        /// <summary>
        /// The values stored under STATE_DIRECTDEBIT. RenderPageUpdate, SetControlsOnLoad and the
        /// donation handler compare the stored mode to these strings: VIEW disables the fields and
        /// hides Save, and UPDATE enables the edit links and the donation logic.
        /// </summary>
        private const string TITLE_DIRECTDEBITVIEW = "VIEW";
        private const string TITLE_DIRECTDEBITUPDATE = "UPDATE";
        #endregion

        #region Error Codes

        /// <summary>
        /// These error numbers are attached to Core.Result. ControlNotFound is used when a control
        /// lookup fails. ComponentIsNullFromCompList is used mostly when AccountDirectDebit is
        /// missing from CompList. ComponentIsNull is used for other null components and for the
        /// combined check in LoadDDCycle.
        /// </summary>
        public struct ErrorCodes
        {
            public const long FAILEDOperation = 3;

            public static long ComponentIsNullFromCompList = 0;
            public static long ControlNotFound = 1;
            public static long ComponentIsNull = 2;
        }

        #endregion

        /// <summary>
        /// Removes the stored page and mode before the base cleanup runs, so neither value survives
        /// the cleanup. SetDefaultValues and InitView write them again.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            ClearStateValue(m_Sate_CurrentPage);
            ClearStateValue(STATE_DIRECTDEBIT);
            base.CleanUpStateSettings();
        }


        #region Applet Framework Methods

        /// <summary>
        /// Constructor
        /// </summary>
        public AccountDirectDebitUpdateApplet()
        {
        }


        /// <summary>
        /// Defines default values.
        /// </summary>
        /// <returns>A Result</returns>
        protected override Core.Result SetDefaultValues()
        {
            // The base defaults must succeed before the components are registered. InitView
            // depends on this registration: if AccountDirectDebit is absent from CompList,
            // InitView returns success without opening anything.
            Core.Result result = Core.Result.Success;
            result += base.SetDefaultValues();

            if (result.IsSuccess)
            {
                // Each moniker is registered under its ID. GetByID calls throughout the applet
                // then return these same shared instances, so changes made in one handler are seen
                // by the others.
                CompList.Add(m_Moniker_AccountDirectDebit, m_CompId_AccountDirectDebit);
				CompList.Add(m_Moniker_AccountContactCollection, m_CompId_AccountContactCollection);
            }

            if (result.IsSuccess)
            {
                // The applet starts in VIEW mode. InitView replaces this with UPDATE only for
                // users who hold the update right.
                SaveStateValue(STATE_DIRECTDEBIT, TITLE_DIRECTDEBITVIEW);
            }
            return result;
        }


        /// <summary>
        /// This is the first method executed by Applet framework.
        /// InitView is called after the applet is instantiated and before it is shown.
        /// This applet is supporting adding or editing a Direct Debit information.
        /// </summary>
        /// <param name="iAcctKey">The account for which direct debit information is to be added or edited.</param>
        /// <returns>A Result</returns>
        public Core.Result InitView(int iAcctKey)
        {
            Core.Result result = Core.Result.Success;
            // The component is pointed at the given account key and loaded. If it is missing, the
            // load finds no data, or the load fails, no window opens and the accumulated result is
            // returned as it is.
            IAccountDirectDebit iAccountDD = CompList.GetByID(m_CompId_AccountDirectDebit) as IAccountDirectDebit;
            if (iAccountDD != null)
            {
                iAccountDD.Account.AccountKey = iAcctKey;
				 result += iAccountDD.Load();

				if (!result.IsNoDataFound && result.IsSuccess)
				{
					// User Update right, open update.aspx
					if (this.CurrentUser.HasAccess(ACCESSID_DIRECTDEBITUPDATE))
					{
						// The update right takes precedence, so a user with both rights gets
						// UPDATE mode. The page name is stored only if the window opened, but the
						// mode below is stored in either case.
						result += base.OpenModalWindow(this.PageUrl, 600, 536,
								ServerApplication.Strings.LoadLocalString("DirectDebitUpdate", this));
						if (result.IsSuccess)
						{
							SaveStateValue(m_Sate_CurrentPage, m_Page_Update);
						}

						SaveStateValue(STATE_DIRECTDEBIT, TITLE_DIRECTDEBITUPDATE);
					}
					// Has View right, open update.aspx
                    else if (this.CurrentUser.HasAccess(ACCESSID_DIRECTDEBITVIEW))
					{
						// Opens the same window and page as the update branch, with only a
						// different title string. The VIEW mode stored below makes
						// RenderPageUpdate hide Save and disable the direct debit fields.
						result += base.OpenModalWindow(this.PageUrl, 600, 536,
								ServerApplication.Strings.LoadLocalString("DirectDebitView", this));
						if (result.IsSuccess)
						{
							SaveStateValue(m_Sate_CurrentPage, m_Page_Update);
						}

						SaveStateValue(STATE_DIRECTDEBIT, TITLE_DIRECTDEBITVIEW);
					}
					// User doesn't have View or Update right
					else
					{
						// Without either right, the user sees only an information box. If the box
						// opens successfully, the modal closes with the same "Cancel" argument
						// that OnClickClose passes.
						string strMsg =
                            ServerApplication.Strings.LoadLocalString("noDirectDebitViewAccessRight", this);
						result += base.OpenMessageBox(strMsg, CmdShowMessageBox.MessageBoxType.Information);
						if (result.IsSuccess)
						{
							this.CloseModalView(true, "Cancel");
						}
					}

				}
            }
            return result;
        }


        #endregion

        /// <summary>
        /// Initial load is called by Applet framework when applet is Shown. it loads either Screen Select
        /// Bank Account or Update Direct Debit screen depends on current page setting.
        /// </summary>
        /// <returns>A Result</returns>
        protected override Core.Result InitialLoad()
        {
            Core.Result result = Core.Result.Success;
            result += base.InitialLoad();

            if (result.IsSuccess)
            {
                string strRequestedFlow = NullDefault.StringDefault;
                // The stored page decides which screen is built. If nothing was saved, or the
                // value matches neither page name, no case runs and only the base load's result is
                // returned.
                strRequestedFlow = Converter.CastToString(this.GetStateValue(m_Sate_CurrentPage));

                switch (strRequestedFlow)
                {
                    case (m_Page_Update):
                        {
                            result += RenderPageUpdate();
                            break;
                        }
                    case (m_Page_SelectBankAccount):
                        {
                            result += RenderPageSelectBankAccount();
                            break;
                        }
                }
            }
            return result;
        }

        

        /// <summary>
        /// Load Direct Debit control cycle date based on bank setting. Set the direct debit control cycle
        /// and cycle description based on current Account Direct Debit entity.
        /// </summary>
        /// <returns>A Result</returns>
        private Core.Result LoadDDCycle()
        {
            Core.Result result = Core.Result.Success;
            // Fills the cycle drop-down from a DirectDebitSetup record and selects the account's
            // stored cycle. Each failed step adds an error result instead of returning early, and
            // the accumulated result is returned at the end.
            DropDownBox ddb = (DropDownBox)this.FindControl("ddbDDCycle");
            if (ddb != null)
            {
                IDirectDebitSetup iDDSetup = (IDirectDebitSetup)ServerApplication.NewComponent("Welririx.Billing.DirectDebitSetup", this.CurrentUser);
                IAccountDirectDebit iAccountDD = CompList.GetByID(m_CompId_AccountDirectDebit) as IAccountDirectDebit;
                if (iDDSetup != null && iAccountDD != null)
                {
                    DBOperativeCollection cOpColl = new DBOperativeCollection();
                    // Loads the setup record whose DirectDebitSetupKey equals 1, through an
                    // operative collection that holds that single condition.
                    cOpColl.Add(new IDOperativeByCommonID("Billing", "DirectDebitSetup.DirectDebitSetupKey", ComparisonOperator.Equal, 1));
                    result += iDDSetup.Load(cOpColl);
                    if (result.IsSuccess && !result.IsNoDataFound)
                    {
                        // The cycle days are chained: a day is listed only if every earlier day is
                        // above zero, and "0" is the first entry in this branch. For example, days
                        // 5, 15, 0 and 20 give the items 0, 5 and 15; day 20 is never added
                        // because day three is 0.
                        if (iDDSetup.DirectDebitCycle1Day > 0)
                        {
                            ddb.Visible = true;
                            ddb.Items.Add(new DropDownItem("0", "0", ""));
                            ddb.Items.Add(new DropDownItem(iDDSetup.DirectDebitCycle1Day.ToString(), iDDSetup.DirectDebitCycle1Day.ToString(), ""));
                            if (iDDSetup.DirectDebitCycle2Day > 0)
                            {
                                ddb.Items.Add(new DropDownItem(iDDSetup.DirectDebitCycle2Day.ToString(), iDDSetup.DirectDebitCycle2Day.ToString(), ""));
                                if (iDDSetup.DirectDebitCycle3Day > 0)
                                {
                                    ddb.Items.Add(new DropDownItem(iDDSetup.DirectDebitCycle3Day.ToString(), iDDSetup.DirectDebitCycle3Day.ToString(), ""));
                                    if (iDDSetup.DirectDebitCycle4Day > 0)
                                    {
                                        ddb.Items.Add(new DropDownItem(iDDSetup.DirectDebitCycle4Day.ToString(), iDDSetup.DirectDebitCycle4Day.ToString(), ""));
                                    }
                                }
                            }
                            // The account's stored cycle becomes the selection. SetControlsOnLoad
                            // reads this selected value to build the cycle description, so this
                            // method has to run first.
                            ddb.SelectedValue = iAccountDD.DirectDebitCycle.ToString();
                        }
                        else
                        {
                            // With no first cycle day, the choice is fixed at "0": the drop-down
                            // is hidden, and the description shows the same bill-due-date text
                            // that DisplayCycle writes for NullDefault.IntDefault.
                            ddb.Visible = false;
                            ddb.SelectedValue = "0";
                            EditBox ebCycleDescription = this.FindControl("ebCycleDescription") as EditBox;
                            if (ebCycleDescription != null)
                            {
                                ebCycleDescription.Text = "Direct Debit on bill due date.";
                                ebCycleDescription.Left = "38";
                            }
                        }
                    }
                    else if (result.IsNoDataFound)
                    {
                        // A missing setup record becomes an error here, even though Load itself
                        // reported success with no data.
                        result += new Core.Result(this, Core.Error.FAILED_OPERATION, ResultSeverity.Error, "DirectDebitSetup does not exist in LoadDDCycle().");
                    }
                }
                else
                {
                    result += new Core.Result(this, ErrorCodes.ComponentIsNull, ResultSeverity.Error, "DirectDebitSetup or AccountDirectDebit component is null in LoadDDCycle().");
                }
            }
            else
            {
                result += new Core.Result(this, ErrorCodes.ControlNotFound, Core.ResultSeverity.Error, "ddbDDCycle drop-down box is not found in LoadDDCycle().");
            }
            return result;
        }


        /// <summary>
        /// Display Bank Account Selection screen, retrieve the bank
        /// account information for the user and display.
        /// </summary>
        /// <returns>A Result</returns>
        private Core.Result RenderPageSelectBankAccount()
        {
            Core.Result result = Core.Result.Success;
            // Builds the picker screen. It reloads the account's contacts, swaps
            // AccountContacts.ascx into uccMain, and then adds a bulleted template to gaMain for
            // each contact, with the contact's name and one radio button for each stored bank
            // record. Failures at the component or control level replace the accumulated result
            // instead of adding to it.
            IAccountDirectDebit iAccountDD = CompList.GetByID(m_CompId_AccountDirectDebit) as IAccountDirectDebit;
			if (iAccountDD != null)
			{
				IAccountContactCollection iAccountContactColl = CompList.GetByID(m_CompId_AccountContactCollection) as IAccountContactCollection;
				if (iAccountContactColl != null)
				{
					// The shared collection is cleared and pointed at the account's key before it
					// loads. OnClickAddBankAccount later reads this same CompList instance to
					// build its list of contacts.
					result += iAccountContactColl.Clear();
					if (result.IsSuccess)
					{
						iAccountContactColl.Account = iAccountDD.Account.AccountKey;
						result += iAccountContactColl.Load();

						// If the load fails or finds no contacts, the NoAccountContact message is
						// shown instead of the picker.
						if ((iAccountContactColl.Count > 0) && result.IsSuccess)
						{
							result += SwapView("uccMain", PagePath + "/AccountContacts.ascx");

							if (result.IsSuccess)
							{
								// The group area is found by its decorated name. The DynamicGUI
								// helper then adds every generated control as a child of whichever
								// parent was last set with SetParent.
								GroupArea gaMain = FindControl(GetDecoratedName(m_MainGroupArea)) as GroupArea;
								if (gaMain != null)
								{
									DynamicGUI dgGroupArea = new DynamicGUI(gaMain);
									if (dgGroupArea != null)
                                    {
                                        // Records whether any contact had at least one bank
                                        // record. Only then is the Update Bank Account link drawn
                                        // after the loop.
                                        bool bAddCheckbox = false;
                                        try
                                        {
                                            // Loop through all contact within the acccont
                                            foreach (IAccountContact iAccountContact in iAccountContactColl)
                                            {
                                                // Add a dynamic group area with contact name as the Group.
                                                dgGroupArea.SetParent(m_MainGroupArea);
                                                // The template ID includes the contact's
                                                // IdentityKey, so each contact gets a distinct
                                                // control. The name label is parented to that
                                                // template, while the radio buttons go back under
                                                // gaMain. AddTextTemplate runs for every contact,
                                                // even after an earlier step has failed.
                                                result += dgGroupArea.AddTextTemplate("ttContact_" + iAccountContact.Identity.IdentityKey.ToString(), "{0}", m_Width, true, "BulletImage.gif");

                                                if (result.IsSuccess)
                                                {
                                                    dgGroupArea.SetParent("ttContact_" + iAccountContact.Identity.IdentityKey.ToString());
                                                    Label lbl = new Label();
                                                    lbl.ID = "lblContact_" + iAccountContact.Identity.IdentityKey.ToString();
                                                    // The name text comes from the LastFirstSSNLastFour
                                                    // string, filled with the last name, first name and
                                                    // IDLast4 in that order.
                                                    lbl.Text = ServerApplication.Strings.LoadLocalString("LastFirstSSNLastFour", this,
                                                                        new String[] { 
                                                        iAccountContact.Identity.LastName, 
                                                        iAccountContact.Identity.FirstName, 
                                                        iAccountContact.Identity.IDLast4}); 
                                                    result += dgGroupArea.AddLabel(lbl, DynamicGUI.ControlAlignment.Default);
                                                }

                                                // Get IdentityBankingCollection ot get the bank account for each contact
                                                if (result.IsSuccess)
                                                {
                                                    // A new banking collection is created for each
                                                    // contact and loaded by that contact's IdentityKey.
                                                    // Records from all contacts end up as radio buttons
                                                    // in the same group area.
                                                    IIdentityBankingCollection iIdentityBankingColl = NewComponent(m_Moniker_IdentityBankingCollection, this.CurrentUser) as IIdentityBankingCollection;
                                                    iIdentityBankingColl.Identity = iAccountContact.Identity.IdentityKey;
                                                    result += iIdentityBankingColl.Load();
                                                    if (result.IsSuccess && (iIdentityBankingColl.Count > 0))
                                                    {
                                                        bAddCheckbox = true;
                                                        foreach (IIdentityBanking iIdentityBanking in iIdentityBankingColl)
                                                        {
                                                            // Add a radio button for each bank account
                                                            RadioButton chkbx = new RadioButton();
                                                            // The ID ends with the IdentityBankingKey.
                                                            // OnSelectBankingInfoButton takes everything after
                                                            // "rdBank_" in the event source ID to find which
                                                            // record was picked.
                                                            chkbx.ID = "rdBank_" + iIdentityBanking.IdentityBankingKey;
                                                            // Only the last four characters are kept, after
                                                            // eight asterisks. For "123456789" (length 9) the
                                                            // call is Substring(5, 4), giving "********6789";
                                                            // for "12" it is Substring(0, 2), giving
                                                            // "********12".
                                                            String strBankNumber = "********" + iIdentityBanking.BankAccountNumber.Substring(iIdentityBanking.BankAccountNumber.Length >= 4 ? iIdentityBanking.BankAccountNumber.Length - 4 : 0,
                                                                                    iIdentityBanking.BankAccountNumber.Length >= 4 ? 4 : iIdentityBanking.BankAccountNumber.Length);
                                                            chkbx.Text = iIdentityBanking.Bank + " " + iIdentityBanking.BankAccountType + "# " + strBankNumber;
                                                            // Selecting the button raises the
                                                            // OnSelectBankingInfoButton rule, which loads that
                                                            // record into the account's
                                                            // IdentityBankingInformation.
                                                            chkbx.SelectRuleId = "OnSelectBankingInfoButton";
                                                            // The button starts checked only when the account
                                                            // already has a banking key above 1 that equals this
                                                            // record's key.
                                                            if ((iAccountDD.IdentityBankingInformation.IdentityBankingKey > 1) && (iAccountDD.IdentityBankingInformation.IdentityBankingKey == iIdentityBanking.IdentityBankingKey))
                                                            {
                                                                chkbx.Checked = true;
                                                            }
                                                            dgGroupArea.SetParent(m_MainGroupArea);
                                                            result += dgGroupArea.AddRadioButton(chkbx);
                                                        }
                                                    }
                                                }
                                            }

                                            // Add Update Bank Account hyperlink if User has access right and there is a contact bank information
                                            if (this.CurrentUser.HasAccess(ACCESSID_UPDATEBANK) && result.IsSuccess)
                                            {
                                                // Display Update Bank Account if exists
                                                if (bAddCheckbox)
                                                {
                                                    // The update link needs both the UPDATEBANK right
                                                    // and at least one radio button. The add link below
                                                    // needs only the ADDBANK right, so it also appears
                                                    // when no contact has a bank record yet.
                                                    dgGroupArea.SetParent(m_MainGroupArea);
                                                    result += dgGroupArea.AddLabel("lblUpdateBankAccount", "Update Bank Account",
                                                                "OnClickUpdateBankAccount", true, DynamicGUI.ControlAlignment.Default, true);
                                                }
                                            }
                                            // Add Add Bank Account hyperlink if User has access right
                                            if (this.CurrentUser.HasAccess(ACCESSID_ADDBANK) && result.IsSuccess)
                                            {
                                                dgGroupArea.SetParent(m_MainGroupArea);
                                                result += dgGroupArea.AddLabel("lblAddBankAccount", "Add Bank Account",
                                                            "OnClickAddBankAccount", true, DynamicGUI.ControlAlignment.Default, true);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // Any exception during the build replaces all earlier
                                            // results with a single failure that carries the
                                            // exception message.
                                            result = new Core.Result(this, Core.Error.FAILED_OPERATION, ResultSeverity.Error, ex.Message + " Error in RenderPageSelectAccount()");
                                        }
                                    }
									else
									{
										result = new Core.Result(this, Core.Error.FAILED_OPERATION, ResultSeverity.Error, "Dynamic GUI object is missing in RenderPageSelectAccount().");
									}
								}
								else
								{
									result = new Core.Result(this, ErrorCodes.ControlNotFound, Core.ResultSeverity.Error, "gaMain Group Area Control is missing in RenderPageSelectAccount().");
								}
							}
						}
						else
						{
							result += DisplayMessage(m_Msg_NoContact);
						}
					}
				}
				else
				{
					result = new Core.Result(this, ErrorCodes.ComponentIsNull, ResultSeverity.Error, "AccountContactCollection Component is missing in RenderPageSelectAccount().");
				}
			}
			else
			{
				result = new Core.Result(this, ErrorCodes.ComponentIsNullFromCompList, ResultSeverity.Error, "AccountDirectDebit is missing in RenderPageSelectAccount().");
			}

			return result;
        }


        /// <summary>
        /// Display Update Direct Debit information scrren, get the bank account information and
        /// direct debit information and dispaly. This scree is where user can view or update direct
        /// debit informaiton.
        /// </summary>
        /// <returns>A Result</returns>
        private Core.Result RenderPageUpdate()
        {
            Core.Result result = Core.Result.Success;
            // Builds the update screen. It loads the bank record the account currently points at
            // into a new IdentityBanking object, swaps AccountContacts.ascx into uccMain, and
            // writes the bank details into gaMain as labels. It then swaps in the direct debit
            // field set and applies the stored mode. If LoadByKey fails, nothing is rendered and
            // that failure is returned.
            IAccountDirectDebit iAccountDD = CompList.GetByID(m_CompId_AccountDirectDebit) as IAccountDirectDebit;
            if (iAccountDD != null)
            {
                IIdentityBanking iIdentityBanking = NewComponent(m_Moniker_IdentityBanking, this.CurrentUser) as IIdentityBanking;
                if (iIdentityBanking != null)
                {
                    // The key comes from the account's IdentityBankingInformation, which
                    // OnSelectBankingInfoButton may have changed and OnCloseAddUpdateBankAccount
                    // may have reloaded before this render.
                    iIdentityBanking.IdentityBankingKey = iAccountDD.IdentityBankingInformation.IdentityBankingKey;
                    result += iIdentityBanking.LoadByKey();
                    if (result.IsSuccess)
                    {
                        // This is the same control the picker uses, so both screens share gaMain
                        // and differ only in what is added to it.
                        result += SwapView("uccMain", PagePath + "/AccountContacts.ascx");
                        if (result.IsSuccess)
                        {
                            GroupArea gaMain = FindControl(GetDecoratedName(m_MainGroupArea)) as GroupArea;
                            if (gaMain != null)
                            {
                                DynamicGUI dgGroupArea = new DynamicGUI(gaMain);
                                if (dgGroupArea != null)
                                {
                                    // Holds the mode stored by SetDefaultValues or InitView. It
                                    // decides which links are drawn and whether the fields stay
                                    // editable.
                                    String strMode = (string)this.GetStateValue(STATE_DIRECTDEBIT);

                                    dgGroupArea.SetParent(m_MainGroupArea);

                                    // A banking key above 1 is treated as a real bank record. A
                                    // key of 1 or less shows only the NoInformationAvaible label,
                                    // with no update link.
                                    if (iIdentityBanking.IdentityBankingKey > 1)
                                    {
                                        // Add Name Label
                                        Label lblName = new Label();
                                        lblName.ID = "lblNmae";
                                        lblName.Text = ServerApplication.Strings.LoadLocalString("LastFirstSSNLastFour", this,
                                                        new String[]{
                                                    iIdentityBanking.Identity.LastName, 
                                                    iIdentityBanking.Identity.FirstName, 
                                                    iIdentityBanking.Identity.IDLast4});
                                        lblName.Width = Unit.Pixel(m_Width);
                                        result += dgGroupArea.AddLabel(lblName, DynamicGUI.ControlAlignment.Default);

                                        // Add Routing Number Label
                                        if (result.IsSuccess)
                                        {
                                            Label lblRouting = new Label();
                                            lblRouting.ID = "lblRouting";
                                            // Routing numbers are padded on the left with zeros to
                                            // nine digits, so 1234567 displays as 001234567.
                                            lblRouting.Text = ServerApplication.Strings.LoadLocalString("RoutingNumber", this,
                                                                new String[]{
                                                            iIdentityBanking.BankRoutingNumber.ToString().PadLeft(9, '0')});
                                            lblRouting.Width = Unit.Pixel(m_Width);
                                            result += dgGroupArea.AddLabel(lblRouting, DynamicGUI.ControlAlignment.Default);
                                        }

                                        // Add Bank Account Number Number Labels
                                        if (result.IsSuccess)
                                        {
                                            Label lblBank = new Label();
                                            lblBank.ID = "lblBank";
                                            // Masked in the same way as the picker: eight
                                            // asterisks followed by at most the last four
                                            // characters of the account number.
                                            String strMaskedNumber = "********" + iIdentityBanking.BankAccountNumber.Substring(iIdentityBanking.BankAccountNumber.Length >= 4 ? iIdentityBanking.BankAccountNumber.Length - 4 : 0,
                                                    iIdentityBanking.BankAccountNumber.Length >= 4 ? 4 : iIdentityBanking.BankAccountNumber.Length);
                                            // The account type is shown through the display text
                                            // configured for the DirectDebitAcctType enumeration,
                                            // not as its raw value.
                                            EnumerationUtil eu = ServerApplication.EnumerationsConfig.GetEnumerationUtil(typeof(DirectDebitAcctType));

                                            lblBank.Text = ServerApplication.Strings.LoadLocalString("BankAccoutTypeNumber", this,
                                                                            new String[]{ 
                                                        iIdentityBanking.Bank.ToString(), 
                                                        eu.GetDisplayText(iIdentityBanking.BankAccountType),
                                                        strMaskedNumber});
                                            lblBank.Width = Unit.Pixel(m_Width);
                                            result += dgGroupArea.AddLabel(lblBank, DynamicGUI.ControlAlignment.Default);
                                        }

                                        // Add Bank Address Label
                                        if (result.IsSuccess)
                                        {
                                            Label lblAddress1 = new Label();
                                            lblAddress1.ID = "lblAddress1";
                                            lblAddress1.Text = iIdentityBanking.BankAddress;
                                            lblAddress1.Width = Unit.Pixel(m_Width);
                                            result += dgGroupArea.AddLabel(lblAddress1, DynamicGUI.ControlAlignment.Default);
                                        }

                                        // Add Bank City, State, Zip
                                        if (result.IsSuccess)
                                        {
                                            Label lblAddress2 = new Label();
                                            lblAddress2.ID = "lblAddress2";
                                            // The bank's city, state and ZIP fill the CityStateZip
                                            // format string in that order.
                                            lblAddress2.Text = ServerApplication.Strings.LoadLocalString("CityStateZip", this,
                                                                        new String[]{ 
                                                        iIdentityBanking.BankCity, 
                                                        iIdentityBanking.BankState,
                                                        iIdentityBanking.BankZIP});
                                            lblAddress2.Width = Unit.Pixel(m_Width);
                                            result += dgGroupArea.AddLabel(lblAddress2, DynamicGUI.ControlAlignment.Default);
                                        }

										// Add Update Bank Account hyperlink if User has access right
										// and we are in Update mode and the contact has a banking information
										if (this.CurrentUser.HasAccess(ACCESSID_UPDATEBANK) && (strMode != TITLE_DIRECTDEBITVIEW) && result.IsSuccess)
                                        {
                                            // The update link is drawn only outside VIEW mode and
                                            // for users with UPDATEBANK. Its ID includes the
                                            // banking key, and clicking it opens
                                            // UpdateBankAccountApplet through
                                            // OnClickUpdateBankAccount.
                                            if (iIdentityBanking.IdentityBankingKey > 1)
                                            {
                                                result += dgGroupArea.AddLabel("lblUpdateBankAccount_" + iIdentityBanking.IdentityBankingKey.ToString(), "Update Bank Account",
                                                            "OnClickUpdateBankAccount", true, DynamicGUI.ControlAlignment.Default, true, m_Width, "Update the selected bank account");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Display no information available.
                                        Label lblNoBank = new Label();
                                        lblNoBank.ID = "lblNoBank";
                                        lblNoBank.Text = ServerApplication.Strings.LoadLocalString("NoInformationAvaible", this);
                                        lblNoBank.Width = Unit.Pixel(m_Width);
                                        result += dgGroupArea.AddLabel(lblNoBank, DynamicGUI.ControlAlignment.Default);
                                    }

                                    // Add Link labels.
                                    if (strMode == TITLE_DIRECTDEBITUPDATE && result.IsSuccess)
                                    {
                                        // Add Select Another Bank Account Label.
                                        result += dgGroupArea.AddLabel("lblSelectBankAccount_" + iAccountDD.AccountDirectDebitKey.ToString(), "Select another Bank Account",
                                                    "OnClickSelectBankAccount", true, DynamicGUI.ControlAlignment.Default, true, m_Width, "Select another bank account");
                                    }


                                    // The Select another Bank Account link above appears only in
                                    // UPDATE mode and returns to the picker through
                                    // OnClickSelectBankAccount. The field set swap here comes
                                    // before the page commands and SetControlsOnLoad, which act on
                                    // the direct debit fields.
                                    if (result.IsSuccess)
                                    {
                                        result += SwapView("uccAccountDirectDebitFields", PagePath + "/AccountDirectDebitFieldsSwap.ascx");
                                    }

                                    // In VIEW mode, Save is hidden and eight fields are disabled
                                    // through page commands. These commands are queued whether or
                                    // not the earlier steps succeeded.
                                    if (strMode == TITLE_DIRECTDEBITVIEW)
                                    {
                                        result += this.Page.AddCommand(new CmdSetInternalButtonVisible("btnSave", false));
                                        result += this.Page.AddCommand(new CmdSetControlAttribute("ddbDDCycle", "enabled", false));
                                        result += this.Page.AddCommand(new CmdSetControlAttribute("ebTransmit", "enabled", false));
                                        result += this.Page.AddCommand(new CmdSetControlAttribute("ebDirectDebitExpireDate", "enabled", false));
                                        result += this.Page.AddCommand(new CmdSetControlAttribute("ebExpireReason", "enabled", false));
										result += this.Page.AddCommand(new CmdSetControlAttribute("includeDonation", "enabled", false));
										result += this.Page.AddCommand(new CmdSetControlAttribute("ebCycleDescription", "enabled", false));
										result += this.Page.AddCommand(new CmdSetControlAttribute("ebEffectiveDate", "enabled", false));
                                    }
                                    if (result.IsSuccess)
                                    {
                                        // This runs only if everything before it succeeded. It
                                        // fills the cycle list, hides the Previous button and sets
                                        // up the donation controls.
                                        result += SetControlsOnLoad();
                                    }

                                }
                                else
                                {
                                    result = new Core.Result(this, Core.Error.FAILED_OPERATION, ResultSeverity.Error, "Dynamic GUI object is missing in RenderSignupScreenTwo().");
                                }
                            }
                            else
                            {
                                result = new Core.Result(this, ErrorCodes.ControlNotFound, Core.ResultSeverity.Error, "gaMain Group Area Control is missing in RenderSignupScreenTwo().");
                            }
                        }
                        else
                        {
                            result += new Core.Result(this, Core.Error.FAILED_OPERATION, ResultSeverity.Error, "AccountContacts view is not swapped in RenderPageUpdate().");
                        }
                    }
                }
                else
                {
                    result = new Core.Result(this, ErrorCodes.ComponentIsNull, ResultSeverity.Error, "IdentityBanking Component is missing in RenderSignupScreenTwo().");
                }

            }
            else
            {
                result = new Core.Result(this, ErrorCodes.ComponentIsNullFromCompList, ResultSeverity.Error, "AccountDirectDebit componet is missing from complist in RenderSignupScreenTwo().");
            }
            return result;
        }


        /// <summary>
        /// Display message
        /// </summary>
        /// <param name="sMsgID">The string table key</param>
        /// <returns>A Result</returns>
        private Core.Result DisplayMessage(string sMsgID)
        {
            // Shows the localized text for a string key in an information box. If the string table
            // is missing, or the lookup gives null or an empty string, no box appears; the
            // returned result reflects only the string lookup.
            Core.Result result = Core.Result.Success;
            string strMsg = null;
            if (ServerApplication.Strings != null)
            {
                result = ServerApplication.Strings.LoadLocalString(ref strMsg, this, sMsgID);
            }
            if (result.IsSuccess && strMsg != null && strMsg.Length > 0)
            {
                // The box uses the Information type, the same type InitView uses for its
                // missing-rights message.
                base.OpenMessageBox(strMsg, CmdShowMessageBox.MessageBoxType.Information);
            }
            return result;
        }

        /// <summary>
        /// Set access right controls.
        /// </summary>
        /// <returns>A Result</returns>
        private Core.Result SetControlsOnLoad()
        {
            Core.Result result = Core.Result.Success;

            // Hides the button whose ID is exactly "btnPrev" among the navigation bar's direct
            // child controls. Nested controls are not searched.
            NavigationBar navSignupTwo = (NavigationBar)FindControl("navSignupTwo");
            foreach (Control cntrl in navSignupTwo.Controls)
            {
                if (cntrl is Button &&
                    cntrl.ID != null &&
                    cntrl.ID.Equals("btnPrev"))
                {
                    ((Button)cntrl).Visible = false;
                }
            }

			if (result.IsSuccess)
			{
				// The cycle list is loaded before the description, because DisplayCycle reads the
				// selected value that LoadDDCycle sets. If LoadDDCycle fails, the description is
				// not set.
				result += LoadDDCycle();

				if (result.IsSuccess)
				{
					DropDownBox ddb = (DropDownBox)FindControl("ddbDDCycle");
					result += DisplayCycle(Converter.CastToInt(ddb.SelectedValue));
				}
			}

			// Hide include donation checkbox based on feature switch
            if (result.IsSuccess)
            {
				// The DigitalPaymentAgreementWithDonation switch decides whether the donation
				// checkbox and the amount box are shown. IsActivated is read even if the switch
				// load added a failure.
				IFeatureSwitches iFeatureSwitches = (IFeatureSwitches)ServerApplication.NewComponent("Welririx.Billing.FeatureSwitches", this.CurrentUser);
                if (iFeatureSwitches != null)
                {
                    result += iFeatureSwitches.LoadBySwitchType(BillingFeatureSwitches.DigitalPaymentAgreementWithDonation);
                    CheckBox includeDonationCk = this.FindControl("includeDonation") as CheckBox;
                    if (includeDonationCk != null)
					{
						includeDonationCk.Visible = iFeatureSwitches.IsActivated;
					}

					EditBox donationAmount = this.FindControl("donationAmount") as EditBox;
					if (donationAmount != null)
					{
						donationAmount.Visible = iFeatureSwitches.IsActivated;
						// In UPDATE mode the checkbox handler runs once at load time, so that the
						// amount box's enabled state and default value match the checkbox's
						// current value.
						if ((string)this.GetStateValue(STATE_DIRECTDEBIT) == TITLE_DIRECTDEBITUPDATE)
						{
							result += OnIncludeDonationCheckChange();
						}
					}
                }
                else
                {
                    result = new Core.Result(this, ErrorCodes.ComponentIsNull, ResultSeverity.Error, "Feature Switches Component is missing in SetControlsOnLoad().");
                }
            }

            return result;
        }

        /// <summary>
        /// Route to a page, recording the page currently display.
        /// </summary>
        /// <param name="p_strPageName">The page to be routed to</param>
        /// <returns>A Result</returns>
        private Core.Result SetCurrentPage(String p_strPageName)
        {
            // The page name is saved before the view changes, which keeps state and the displayed
            // page in step. InitialLoad chooses the screen from this value, and
            // OnCloseAddUpdateBankAccount reuses it to redraw.
            Core.Result result = Core.Result.Success;
            // Call State Setting.
            SaveStateValue(m_Sate_CurrentPage, p_strPageName);

            // Change Page.
            result += this.SetViewPage(this.PagePath + "/" + p_strPageName);

            return result;
        }

        /// <summary>
        /// Handle changes made to the Include Donation Checkbox
        /// </summary>
        /// <returns></returns>
        public Core.Result OnIncludeDonationCheckChange()
        {
            // Keeps the donation amount box in step with the checkbox, but only in UPDATE mode; in
            // VIEW mode the method changes nothing.
            Core.Result result = Core.Result.Success;
            bool bChecked = NullDefault.BoolDefault;
            string strMode = (string)this.GetStateValue(STATE_DIRECTDEBIT);

            bChecked = (bool)this.GetControlValueContaining(this.GetDecoratedName("includeDonation"));
            if (bChecked)
            {
                if (strMode == TITLE_DIRECTDEBITUPDATE)
                {
                    result += this.Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName("donationAmount"), "enabled", bChecked));
                    // When the box is ticked and the amount is at or below the default, the
                    // configured DonationSetup amount is filled in if it is positive. An amount
                    // the user has already entered is left unchanged.
                    decimal value = Convert.ToDecimal(this.GetControlValContaining(this.GetDecoratedName("donationAmount")));
                    if (value <= NullDefault.DecimalDefault)
                    {
                        IDonationSetup iDonationSetup = (IDonationSetup)ServerApplication.NewComponent("Welririx.Billing.DonationSetup", this.CurrentUser);
                        if (iDonationSetup != null)
                        {
                            result += iDonationSetup.GetDonationSetup();
                            if (iDonationSetup.DonationAmount > NullDefault.DecimalDefault)
                            {
                                result += this.SetControlValueContaining(this.GetDecoratedName("donationAmount"), iDonationSetup.DonationAmount);
                            }
                        }
                        else
                        {
                            result += new Core.Result(this, ErrorCodes.ComponentIsNull, Core.ResultSeverity.Error, "Donation Setup component is NULL in OnIncludeDonationChange()");
                        }
                    }
                }
            }
            else
            {
                if (strMode == TITLE_DIRECTDEBITUPDATE)
                {
                    // Unticking resets the amount to "0" first and only then disables the box, so
                    // no leftover donation amount remains.
                    result += this.SetControlValueContaining(this.GetDecoratedName("donationAmount"), Converter.CastToString(0));
                    if (result.IsSuccess)
                    {
                        result += this.Page.AddCommand(new CmdSetControlAttribute(this.GetDecoratedName("donationAmount"), "enabled", bChecked));
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Validate Dates
        /// </summary>
        /// <returns>A Boolean</returns>
        public bool ValidateDate()
        {
            // Returns false after showing a message and resetting the field that broke a rule.
            // When AccountDirectDebit is missing from CompList, no check runs and true is
            // returned.
            bool blnResult = true;

            IAccountDirectDebit iAccountDD = CompList.GetByID(m_CompId_AccountDirectDebit) as IAccountDirectDebit;
            if (iAccountDD != null)
            {
                DateTime dtTransmitDate = (DateTime)(GetControlValueContaining("ebTransmit"));
                // An empty transmit date skips this check. Only the date parts are compared, so a
                // transmit date on the same day as the bank's transmit date passes. One that is a
                // day earlier fails, and the field is reset to the bank's date.
                if (dtTransmitDate != NullDefault.DateTimeDefault)
                {
                    DateTime sTransDate = dtTransmitDate.Date;
                    DateTime sBankTransDate = iAccountDD.IdentityBankingInformation.DirectDebitTransmitDate;

                    // Transmit Date should be equal to or after the Bank information's transmit date
                    if (sTransDate.CompareTo(sBankTransDate.Date) < 0)
                    {
                        blnResult = false;

                        string msg = ServerApplication.Strings.LoadLocalString("AccountDirectDebitTransmitDateCannotBeforeBankAccountDirectDebitTransmitDate", this);
                        CmdShowMessageBox.MessageBoxType type = CmdShowMessageBox.MessageBoxType.Information;
                        string title = ServerApplication.Strings.LoadLocalString("InvalidateTransmitDate", this);
                        int width = 400;
                        int height = 150;
                        Boolean showMessageBoxTitle = false;
                        CmdShowMessageBox.MessageBoxButton[] buttons = { CmdShowMessageBox.MessageBoxButton.OK };

                        OpenMessageBox(msg, type, title, null, width, height, showMessageBoxTitle, null, buttons);
                        SetControlValueContaining("ebTransmit", iAccountDD.IdentityBankingInformation.DirectDebitTransmitDate);
                    }
                }


                // The expiry rule runs only if the transmit rule passed, so at most one message is
                // shown per call.
                if (blnResult)
                {
                    DateTime dtEffectiveDate = (DateTime)(GetControlValueContaining("ebEffectiveDate"));
                    DateTime dtExpireDate = (DateTime)(GetControlValueContaining("ebDirectDebitExpireDate"));
                    // An empty expiry date is not checked. An expiry on the same day as the
                    // effective date passes, because CompareTo returns 0; an earlier expiry fails,
                    // and the field is cleared back to the empty default.
                    if (dtExpireDate != NullDefault.DateTimeDefault)
                    {
                        DateTime eExpireDate = dtExpireDate.Date;
                        DateTime sEffectiveDate = dtEffectiveDate.Date;

                        // Expire Date should be later than the Effective Date
                        if (eExpireDate.CompareTo(sEffectiveDate) < 0)
                        {
                            blnResult = false;

                            string msg = ServerApplication.Strings.LoadLocalString("AccountDirectDebitExpireDateCannotBeforeEffectiveDate", this);
                            CmdShowMessageBox.MessageBoxType type = CmdShowMessageBox.MessageBoxType.Information;
                            string title = ServerApplication.Strings.LoadLocalString("InvalidateExpireDate", this);
                            int width = 400;
                            int height = 150;
                            Boolean showMessageBoxTitle = false;
                            CmdShowMessageBox.MessageBoxButton[] buttons = { CmdShowMessageBox.MessageBoxButton.OK };

                            OpenMessageBox(msg, type, title, null, width, height, showMessageBoxTitle, null, buttons);
                            SetControlValueContaining("ebDirectDebitExpireDate", NullDefault.DateTimeDefault);
                        }
                    }
                }
            }

            return blnResult;
        }

        /// <summary>
        /// OnSelectDDCycle is called when a cycle is selected.
        /// </summary>
        /// <returns>A Result</returns>
        public Core.Result OnSelectDDCycle()
        {
            Core.Result result = Core.Result.Success;
            try
            {
                // The selected drop-down value is converted and shown as an ordinal description.
                // Any exception from the conversion or the display becomes a failed result instead
                // of propagating to the caller.
                int intCycle = Converter.CastToInt(GetControlValueContaining("ddbDDCycle"));
                result += DisplayCycle(intCycle);
            }
            catch (Exception ex)
            {
                result = new Core.Result(this, Core.Error.FAILED_OPERATION, ResultSeverity.Error, ex.Message + " Error in OnSelectDDCycle()");
            }
            return result;
        }

        /// <summary>
        /// Set the Direct Debit Cycle descriptio based on cycle date.
        /// </summary>
        /// <param name="nCycle">The direct debit cycle date</param>
        /// <returns>A Result</returns>
        private Core.Result DisplayCycle(int nCycle)
        {
            Core.Result result = Core.Result.Success;
            string strCycle = NullDefault.StringDefault;

            // The empty cycle value gives the fixed bill-due-date text. Any other value is turned
            // into an ordinal and passed to the DirectDebitRunDayofMonth string.
            if (nCycle != NullDefault.IntDefault)
            {
                // The suffixes follow English ordinals for days 1 to 31: 1, 21 and 31 get "st"; 2
                // and 22 get "nd"; 3 and 23 get "rd"; every other day, including 11, 12 and 13,
                // gets "th". So 12 becomes "12th" and 22 becomes "22nd".
                if (nCycle == 1 || nCycle == 21 || nCycle == 31)
                {
                    strCycle = nCycle.ToString() + "st";
                }
                else if (nCycle == 2 || nCycle == 22)
                {
                    strCycle = nCycle.ToString() + "nd";
                }
                else if (nCycle == 3 || nCycle == 23)
                {
                    strCycle = nCycle.ToString() + "rd";
                }
                else
                {
                    strCycle = nCycle.ToString() + "th";
                }
                base.SetControlValueContaining("ebCycleDescription", ServerApplication.Strings.LoadLocalString("DirectDebitRunDayofMonth", this, strCycle));
            }
            else
            {
                base.SetControlValueContaining("ebCycleDescription", "Direct Debit on bill due date.");
            }

            return result;
        }

        /// <summary>
        /// OnClickSelectBankAccount button is clicked, routes to bank account selection page.
        /// </summary>
        /// <returns>A Result</returns>
        public Core.Result OnClickSelectBankAccount()
        {
            Core.Result result = Core.Result.Success;
            // Stores the picker page as the current page and changes the view to it. InitialLoad
            // looks for this name when it renders the picker.
            result += this.SetCurrentPage(m_Page_SelectBankAccount);
            return result;
        }


        /// <summary>
        /// OnClickUpdateBankAccount button is clicked, route to Update Bank Account Page.
        /// </summary>
        /// <returns>A Result</returns>
        public Core.Result OnClickUpdateBankAccount()
        {
            Core.Result result = Core.Result.Success;
            IAccountDirectDebit iAccountDD = CompList.GetByID(m_CompId_AccountDirectDebit) as IAccountDirectDebit;

            // Only a banking key above 1 opens UpdateBankAccountApplet, which receives that key
            // and reports back through OnCloseAddUpdateBankAccount. Otherwise the NoBankingInfo
            // message is shown.
            int nCurrentBankKey = iAccountDD.IdentityBankingInformation.IdentityBankingKey;
            if (nCurrentBankKey > 1)
            {
                result += base.CallChildApplet("Welririx.Resources.UpdateBankAccountApplet", new EventDelegate(OnCloseAddUpdateBankAccount), nCurrentBankKey);
            }
            else
            {
                result += DisplayMessage(m_Msg_NoBankingInfo);
            }

            return result;
        }

        /// <summary>
        /// OnClickNext button is clicked, routes to Signup Screen Two.
        /// </summary>
        /// <returns>A Result</returns>
        public Core.Result OnClickNext()
        {
            Core.Result result = Core.Result.Success;
            IAccountDirectDebit iAccountDD = CompList.GetByID(m_CompId_AccountDirectDebit) as IAccountDirectDebit;
            if (iAccountDD != null)
            {
                if (iAccountDD.IdentityBankingInformation.IdentityBankingKey > 1)
                {
                    // The bank record's transmit and expiry dates overwrite the account's values.
                    // The effective date can only move forward: it takes the bank's effective date
                    // only if that date is later. The update screen is then stored and shown.
                    iAccountDD.TransmitDate = iAccountDD.IdentityBankingInformation.DirectDebitTransmitDate;
                    iAccountDD.ExpireDate = iAccountDD.IdentityBankingInformation.ExpireDate;
                    if (iAccountDD.IdentityBankingInformation.EffectiveDate > iAccountDD.EffectiveDate)
                    {
                        iAccountDD.EffectiveDate = iAccountDD.IdentityBankingInformation.EffectiveDate;
                    }

                    result += this.SetCurrentPage(m_Page_Update);
                }
                else
                {
                    result += DisplayMessage(m_Msg_NoBankingInfo);
                }
            }
            else
            {
                result += new Core.Result(this, ErrorCodes.ComponentIsNullFromCompList, ResultSeverity.Error, "AccountDirectDebit component is NULL in ClickSignupNext().");
            }

            return result;
        }

        /// <summary>
        /// OnSelectBankingInfoButton is called when user select a bank account from the radio button list.<br></br>
        /// Save the selected bank information to Account Direct Debit component.
        /// </summary>
        /// <returns>A Result</returns>
        public Core.Result OnSelectBankingInfoButton()
        {
            Core.Result result = Core.Result.Success;
            IAccountDirectDebit iAccountDD = CompList.GetByID(m_CompId_AccountDirectDebit) as IAccountDirectDebit;
            if (iAccountDD != null)
            {
                string Moniker = "rdBank_";
                // The event source ID ends with the radio button's ID, and everything after
                // "rdBank_" is the banking key. For a source ID of "x_rdBank_42", IndexOf returns
                // 2, the substring starts at 9, and the result is "42".
                string key = this.VContext.SourceID;
                int nStart = key.IndexOf(Moniker);
                key = key.Substring(nStart + Moniker.Length);
                iAccountDD.IdentityBankingInformation.IdentityBankingKey = Converter.CastToInt(key);
                // The chosen record is loaded into the account's own IdentityBankingInformation,
                // which OnClickNext and RenderPageUpdate read later.
                result += iAccountDD.IdentityBankingInformation.LoadByKey();
            }
            else
            {
                result = new Core.Result(this, ErrorCodes.ComponentIsNullFromCompList, Core.ResultSeverity.Error, "AccountDirectDebit Component is missing in OnClickSaveBankAccount().");
            }
            return result;
        }


        /// <summary>
        /// OnClickAddBankAccount button is clicked, route to Add Bank Account Page.
        /// </summary>
        /// <returns>A Result</returns>
        public Core.Result OnClickAddBankAccount()
        {
            Core.Result result = Core.Result.Success;
            IAccountContactCollection iAccountContColl = CompList.GetByID(m_CompId_AccountContactCollection) as IAccountContactCollection;
            if (iAccountContColl != null)
            {
                // The Identity of every contact in the collection the picker loaded is passed in
                // an ArrayList to AddBankAccountApplet. If the collection is missing, nothing
                // opens and success is returned.
                ArrayList contactList = new ArrayList();
                foreach (IAccountContact iContact in iAccountContColl)
                {
                    contactList.Add(iContact.Identity);
                }
                result += base.CallChildApplet("Welririx.Resources.AddBankAccountApplet", new EventDelegate(OnCloseAddUpdateBankAccount), contactList);
            }

            return result;
        }

        /// <summary>
        /// OnCloseUpdateAddBankAccount event is called by Update or AddBankAccount.aspx
        /// </summary>
        /// <param name="p_params">Parameters from the event</param>
        /// <returns>A Result</returns>
        public Core.Result OnCloseAddUpdateBankAccount(params object[] p_params)
        {
            Core.Result result = Core.Result.Success;
            bool refresh = false;
            // Work happens only when the first argument's text is "Refresh". No arguments, or any
            // other value such as "Cancel", leaves the screen as it is.
            if (p_params.Length > 0 && p_params[0].ToString().Equals("Refresh"))
            {
                refresh = true;
            }
            if (refresh)
            {
                IAccountDirectDebit iAccountDD = CompList.GetByID(m_CompId_AccountDirectDebit) as IAccountDirectDebit;
                // The account's banking record is reloaded by its current key, and the stored page
                // is set again, so the current screen is rebuilt with the new data.
                result += iAccountDD.IdentityBankingInformation.LoadByKey();
                string strCurrentPage = Converter.CastToString(this.GetStateValue(m_Sate_CurrentPage));
                result += this.SetCurrentPage(strCurrentPage);
            }
            return result;
        }

        /// <summary>
        /// OnClickSave button is clicked. Save Account Direct Debit Information.<br></br>
        /// </summary>
        /// <returns>A Result</returns>
        public Core.Result OnClickSave()
        {
            Core.Result result = Core.Result.Success;
            // If validation fails, return
            if (this.ValidatePageControls())
            {
                IAccountDirectDebit iAccountDD = CompList.GetByID(m_CompId_AccountDirectDebit) as IAccountDirectDebit;
                if (iAccountDD != null)
                {
                    if (ValidateDate())
                    {
                        result += iAccountDD.Update();
                        if (result.IsSuccess)
                        {
                            // "Refresh" is the same token that this applet's own close handler
                            // checks for when its child applets close.
                            result += this.CloseModalView(true, "Refresh");
                        }
                    }
                }
                else
                {
                    result += new Core.Result(this, ErrorCodes.ComponentIsNullFromCompList, Core.ResultSeverity.Error, "Account component is NULL in DefaultSaveRule");
                }
            }
            return result;
        }

        /// <summary>
        /// OnClickClose event is triggered when 'Close' button is clicked.
        /// </summary>
        /// <returns>A Result</returns>
        public Core.Result OnClickClose()
        {
            Core.Result result = Core.Result.Success;
            // Closes without saving, passing "Cancel" as InitView's missing-rights path does.
            result += this.CloseModalView(true, "Cancel");
            return result;
        }
    }



}

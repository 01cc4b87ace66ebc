/*
 * Drives a two-screen modal wizard that signs an account up for direct debit. InitView checks
 * access, puts the account key on the AccountDirectDebit component and in state, opens the modal
 * and records screen one as the current page. InitialLoad reads that page name back and renders
 * either the contact and bank-account picker or the bank-detail screen with the direct debit
 * fields. The AccountDirectDebit component held in CompList carries the chosen bank between
 * screens and is what OnClickSave adds. Navigation handlers change the page through
 * SetCurrentPage, which keeps the state value and the shown view in step.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Resources;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;

using Label = Welririx.UI.Web.Controls.Label;
using RadioButton = Welririx.UI.Web.Controls.RadioButton;
using CheckBox = Welririx.UI.Web.Controls.CheckBox;
using Button = Welririx.UI.Web.Controls.Button;

namespace Welririx.Billing
{
	//---------------------------------------------------------------------
	/// <summary>
	/// UI Applet for the AccountDirectDebitSignup module
	/// </summary>
	//---------------------------------------------------------------------
	public class AccountDirectDebitSignupApplet : ChildVisualApplet
	{
		/// <summary>
		/// Codes attached to the error Results built in this class; FAILEDOperation is a constant
		/// while the other three are static fields.
		/// </summary>
		public struct ErrorCodes { public const long FAILEDOperation = 3L; public static long ComponentIsNullFromCompList = 0L, ControlNotFound = 1L, ComponentIsNull = 2L; }

		#region constants

		/// <summary>
		/// Pixel width used for the contact text templates, the screen-two labels and the
		/// screen-two update link.
		/// </summary>
		private const int m_Width = 330;

		/// <summary>
		/// The group area ID is decorated with GetDecoratedName when the control is looked up, but
		/// passed undecorated to DynamicGUI.SetParent. The two message IDs are resolved through
		/// DisplayMessage.
		/// </summary>
		private const string m_MainGroupArea = "gaMain",
			m_Msg_NoContact = "NoAccountContact",
			m_Msg_NoBankingInfo = "NoBankingInfo";

		/// <summary>
		/// State keys written by InitView and SetCurrentPage and removed in CleanUpStateSettings;
		/// the page key holds one of the two page file names below.
		/// </summary>
		private const string m_State_AccoutKey = "AccountKey",
			m_Sate_CurrentPage = "Current Page";

		/// <summary>
		/// InitialLoad compares the saved page state against these exact names, so a stored name
		/// matching neither renders nothing.
		/// </summary>
		private const string m_Page_SignupScreenOne = "AccountDirectDebitSignupScreenOne.aspx",
			m_Page_SignupScreenTwo = "AccountDirectDebitSignupScreenTwo.aspx";

		/// <summary>
		/// Moniker and ID pairs registered in CompList by SetDefaultValues; the IDs are what every
		/// later GetByID lookup uses.
		/// </summary>
		private const string m_Moniker_AccountDirectDebit = "Welririx.Billing.AccountDirectDebit",
			m_CompId_AccountDirectDebit = "AccountDirectDebit";

		private const string m_Moniker_AccountContactCollection = "Welririx.Billing.AccountContactCollection",
			m_CompId_AccountContactCollection = "AccountContactCollection";

		/// <summary>
		/// These components are created fresh through NewComponent each time they are needed rather
		/// than kept in CompList.
		/// </summary>
		private const string m_Moniker_IdentityBankingCollection = "Welririx.Resources.IdentityBankingCollection",
			m_Moniker_IdentityBanking = "Welririx.Resources.IdentityBanking";

		/// <summary>
		/// Access right checked by InitView before the wizard opens.
		/// </summary>
		private const int ACCESSID_SIGNUPDIRECTDEBIT = 29280;
		/// <summary>
		/// Access right that decides whether the Update Bank Account link is added on either
		/// screen.
		/// </summary>
		private const int ACCESSID_UPDATEBANK = 35583;
		/// <summary>
		/// Access right that decides whether the Add Bank Account link is added on screen one.
		/// </summary>
		private const int ACCESSID_ADDBANK = 35582;
		#endregion

		/// <summary>
		/// Sets the Url for the UI page that will be loaded.
		/// </summary>
		protected override string PageUrl
		{
			// Always points at screen one; InitView opens the modal with this URL, while later
			// moves between screens go through SetCurrentPage.
			get { return this.PagePath + "/AccountDirectDebitSignupScreenOne.aspx"; }
		}

		/// <summary>
		/// Clears both state values this applet saves, then lets the base class run its own
		/// cleanup.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			this.ClearStateValue(m_Sate_CurrentPage);
			this.ClearStateValue(m_State_AccoutKey);

			base.CleanUpStateSettings();
		}

		#region Constructors
		//---------------------------------------------------------------------
		/// <summary>
		/// Applet constructor
		/// </summary>
		//---------------------------------------------------------------------
		public AccountDirectDebitSignupApplet() : base()
		{
		}
		#endregion

		#region UI Event Handlers

		//---------------------------------------------------------------------
		/// <summary>
		/// Code that gets executed before the visual Applet gets loaded.
		/// You should put most of your initializations in here. Any components
		/// you want to add to the components list should be already added
		/// before you call 'base.SetDefaultValues'
		/// </summary>
		//---------------------------------------------------------------------
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;

			// The base defaults run first, and the two components are registered only if they
			// succeed; on failure the base Result is returned with nothing added.
			result += base.SetDefaultValues();

			if (result.IsSuccess)
			{
				this.CompList.Add(m_Moniker_AccountDirectDebit, m_CompId_AccountDirectDebit);
				this.CompList.Add(m_Moniker_AccountContactCollection, m_CompId_AccountContactCollection);
			}

			return result;
		}


		//---------------------------------------------------------------------
		/// <summary>
		/// Public method used by other applets to open this applet
		/// </summary>
		//---------------------------------------------------------------------
		public Result InitView(int iAcctKey)
		{
			Result result = Result.Success;

			// Without the signup right, a message box is shown and the modal is closed with
			// "Cancel"; the component and state are left untouched.
			if (this.CurrentUser.HasAccess(ACCESSID_SIGNUPDIRECTDEBIT))
			{
				// If the component is not in CompList, nothing is opened and Success is returned.
				IAccountDirectDebit compAccountDD = (IAccountDirectDebit)this.CompList.GetByID(m_CompId_AccountDirectDebit);
				if (compAccountDD != null)
				{
					// The key goes both on the component and into state; RenderSignupScreenOne
					// reads it from state, not from the component.
					compAccountDD.Account.AccountKey = iAcctKey;
					this.SaveStateValue(m_State_AccoutKey, iAcctKey);

					// Opens the 600 by 536 modal with a localized title.
					result += this.OpenModalWindow(this.PageUrl, 600, 536,
						ServerApplication.Strings.LoadLocalString("DirectDebitSignup", this));

					if (result.IsSuccess)
					{
						// The current page is recorded only after the window opened successfully;
						// InitialLoad depends on this value to know which screen to render.
						this.SaveStateValue(m_Sate_CurrentPage, m_Page_SignupScreenOne);
					}
				}
			}
			else
			{
				string SecurityMessage = ServerApplication.Strings.LoadLocalString("noDirectDebitAccessRight", this);
				result += OpenMessageBox(SecurityMessage, Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxType.OKOnly);
				if (result.IsSuccess)
				{
					// Closes with "Cancel" only when the message box command itself succeeded.
					CloseModalView(true, "Cancel");
				}
			}
			return result;
		}


		//---------------------------------------------------------------------
		/// <summary>
		/// This code gets executed if this is the initial load of this Applet.
		/// </summary>
		//---------------------------------------------------------------------
		protected override Result InitialLoad()
		{
			Result result = Result.Success;

			result += base.InitialLoad();

			if (result.IsSuccess)
			{
				string strCurrentPage = NullDefault.StringDefault;
				// An empty or unknown page value matches no case below, so only the base initial
				// load runs.
				strCurrentPage = Welririx.Core.Converter.CastToString(this.GetStateValue(m_Sate_CurrentPage));

				switch (strCurrentPage)
				{
					case m_Page_SignupScreenOne:
						result += RenderSignupScreenOne();
						break;

					case m_Page_SignupScreenTwo:
						result += RenderSignupScreenTwo();
						break;
				}
			}

			return result;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Fills the cycle drop-down from up to four configured cycle days, preceded by a "0" item.
		/// Each later day is considered only if every earlier one was positive: with days 5, 15, 0
		/// and 20 the items are "0", "5" and "15", and day 20 is skipped because day three is 0.
		/// The first day becomes the selected value. When the first day is not positive, the
		/// drop-down is hidden, set to "0" and the description reads the bill-due-date text. A
		/// missing drop-down yields a ControlNotFound error.
		/// </summary>
		private Result LoadDDCycle(IDirectDebitSetup p_oDDSetup)
		{
			Result result = Result.Success;

			DropDownBox baseControl = (DropDownBox)this.FindControl("ddbDDCycle");
			if (baseControl != null)
			{
				if (p_oDDSetup.DirectDebitCycle1Day > 0)
				{
					baseControl.Visible = true;
					baseControl.Items.Add(new DropDownItem("0", "0", ""));
					baseControl.Items.Add(new DropDownItem(p_oDDSetup.DirectDebitCycle1Day.ToString(), p_oDDSetup.DirectDebitCycle1Day.ToString(), ""));

					if (p_oDDSetup.DirectDebitCycle2Day > 0)
					{
						baseControl.Items.Add(new DropDownItem(p_oDDSetup.DirectDebitCycle2Day.ToString(), p_oDDSetup.DirectDebitCycle2Day.ToString(), ""));

						if (p_oDDSetup.DirectDebitCycle3Day > 0)
						{
							baseControl.Items.Add(new DropDownItem(p_oDDSetup.DirectDebitCycle3Day.ToString(), p_oDDSetup.DirectDebitCycle3Day.ToString(), ""));

							if (p_oDDSetup.DirectDebitCycle4Day > 0)
							{
								baseControl.Items.Add(new DropDownItem(p_oDDSetup.DirectDebitCycle4Day.ToString(), p_oDDSetup.DirectDebitCycle4Day.ToString(), ""));
							}
						}
					}

					baseControl.SelectedValue = p_oDDSetup.DirectDebitCycle1Day.ToString();
				}
				else
				{
					baseControl.Visible = false;
					baseControl.SelectedValue = "0";

					EditBox editBase = this.FindControl("ebCycleDescription") as EditBox;
					if (editBase != null)
					{
						editBase.Text = "Direct Debit on bill due date.";
					}
				}
			} else
			{
				result += new Result(this, ErrorCodes.ControlNotFound, ResultSeverity.Error, "ddbDDCycle drop-down box is not found in LoadDDCycle().");
			}

			return result;
		}

		private Result RenderSignupScreenOne()
		{
			Result result = Result.Success;

			// Keys of 1 or lower are rejected with a FAILEDOperation error, so the account key
			// from state must be greater than 1.
			int iAcctKey = Welririx.Core.Converter.CastToInt(this.GetStateValue(m_State_AccoutKey));

			if (iAcctKey > 1)
			{
				IAccountContactCollection compAccountContactCol = (IAccountContactCollection)this.CompList.GetByID(m_CompId_AccountContactCollection);

				if (compAccountContactCol != null)
				{
					// The collection is cleared before the account is set and loaded, so contacts
					// from an earlier load do not remain.
					result += compAccountContactCol.Clear();
					if (result.IsSuccess)
					{
						compAccountContactCol.Account = iAcctKey;
						result += compAccountContactCol.Load();

						// When no contacts were loaded, or the load failed, the no-contact message
						// is shown instead of the picker.
						if (compAccountContactCol.Count > 0 && result.IsSuccess)
						{
							// Screen one and screen two both swap the same AccountContacts control
							// into uccMain, then build their content into its group area.
							result += this.SwapView("uccMain", this.PagePath + "/AccountContacts.ascx");

							if (result.IsSuccess)
							{
								GroupArea groupAreaBase = this.FindControl(base.GetDecoratedName(m_MainGroupArea)) as GroupArea;
								if (groupAreaBase != null)
								{
									// Set to true once any contact has at least one bank account;
									// it gates the Update Bank Account link.
									bool AccountContactIsOK = false;

									DynamicGUI gui = new DynamicGUI(groupAreaBase);

									if (gui != null)
									{
										try
										{
											// The selected banking key on this component is
											// compared against each listed account to pre-check
											// the matching radio button.
											IAccountDirectDebit compAccountDD = (IAccountDirectDebit)this.CompList.GetByID(m_CompId_AccountDirectDebit);

											// For each contact: a bulleted text template keyed by
											// identity key, a name label nested inside it, then
											// one radio button per bank account of that identity.
											// Each step runs only while the accumulated result is
											// still successful.
											foreach (IAccountContact compAcctContact in compAccountContactCol)
											{
												gui.SetParent(m_MainGroupArea);
												result += gui.AddTextTemplate("ttContact_" + compAcctContact.Identity.IdentityKey.ToString(), "{0}", m_Width, true, "BulletImage.gif");

												if (result.IsSuccess)
												{
													// Parenting to the template nests the label inside
													// the contact's row; the parent is reset to the main
													// area before the radio buttons are added.
													gui.SetParent("ttContact_" + compAcctContact.Identity.IdentityKey.ToString());
													Label lblBase = new Label();
													lblBase.ID = "lblContact_" + compAcctContact.Identity.IdentityKey.ToString();
													lblBase.Text = ServerApplication.Strings.LoadLocalString("LastFirstSSNLastFour", this, new string[] { compAcctContact.Identity.LastName, compAcctContact.Identity.FirstName, compAcctContact.Identity.IDLast4 });
													result += gui.AddLabel(lblBase, DynamicGUI.ControlAlignment.TopLeft, true);
												}

												if (result.IsSuccess)
												{
													// A new banking collection is created and loaded per
													// contact identity.
													IIdentityBankingCollection identityBanks = (IIdentityBankingCollection)this.NewComponent(m_Moniker_IdentityBankingCollection, this.CurrentUser);
													identityBanks.Identity = compAcctContact.Identity.IdentityKey;
													result += identityBanks.Load();

													if (result.IsSuccess && identityBanks.Count > 0)
													{
														AccountContactIsOK = true;

														foreach (IIdentityBanking identityBank in identityBanks)
														{
															RadioButton rdButton = new RadioButton();
															// OnSelectBankingInfoButton parses the banking key
															// back out of this ID by looking for the "rdBank_"
															// prefix, so the prefix and the ID format must stay
															// in step.
															rdButton.ID = "rdBank_" + identityBank.IdentityBankingKey.ToString();

															// Keeps at most the last four characters after a
															// fixed mask: "123456789" becomes "********6789",
															// "12" becomes "********12", and an empty number
															// gives just the mask.
															string sMaskedAccountNum = "********" +
																identityBank.BankAccountNumber.Substring(identityBank.BankAccountNumber.Length >= 4 ?
																identityBank.BankAccountNumber.Length - 4 : 0,
																identityBank.BankAccountNumber.Length >= 4 ? 4 : identityBank.BankAccountNumber.Length);

															rdButton.Text = identityBank.Bank + " " + identityBank.BankAccountType + "# " + sMaskedAccountNum;
															// Names the handler method run when this radio
															// button is selected.
															rdButton.SelectRuleId = "OnSelectBankingInfoButton";

															// Keys of 1 or lower count as no selection;
															// otherwise the previously chosen account comes back
															// checked, for example after Previous or a refresh.
															if (compAccountDD.IdentityBankingInformation.IdentityBankingKey > 1 &&
																compAccountDD.IdentityBankingInformation.IdentityBankingKey == identityBank.IdentityBankingKey)
															{
																rdButton.Checked = true;
															}
															gui.SetParent(m_MainGroupArea);
															result += gui.AddRadioButton(rdButton);
														}
													}
												}
											}

											if (result.IsSuccess)
											{
												// The update link appears only when some contact has
												// a bank account and the user holds the update
												// right.
												if (AccountContactIsOK && this.CurrentUser.HasAccess(ACCESSID_UPDATEBANK))
												{
													gui.SetParent(m_MainGroupArea);
													result += gui.AddLabel("lblUpdateBankAccount", "Update Bank Account", "OnClickUpdateBankAccount",
														true, DynamicGUI.ControlAlignment.TopLeft, true, 120, ServerApplication.Strings.LoadLocalString("UpdatetheSelectedBankAccount", this));
												}
											}

											// The add link does not depend on any bank account
											// existing, only on the add right.
											if (result.IsSuccess && this.CurrentUser.HasAccess(ACCESSID_ADDBANK))
											{
												gui.SetParent(m_MainGroupArea);
												result += gui.AddLabel("lblAddBankAccount", "Add Bank Account", "OnClickAddBankAccount", true, DynamicGUI.ControlAlignment.TopLeft, true, 100, ServerApplication.Strings.LoadLocalString("AddBankAccountForSelectedIdentity", this));
											}
										}
										catch (Exception e)
										{
											// Any exception replaces the accumulated result with a
											// single FAILEDOperation error that carries the
											// exception message.
											result = new Result(this, ErrorCodes.FAILEDOperation, ResultSeverity.Error, e.Message + " Error in RenderSignupScreenOne()");
										}
									}
									else
									{
										result = new Result(this, ErrorCodes.FAILEDOperation, ResultSeverity.Error, "Dynamic GUI object is missing in RenderSignupScreenOne().");
									}

								}
								else
								{
									result = new Result(this, ErrorCodes.ControlNotFound, ResultSeverity.Error, "gaMain Group Area Control is missing in RenderSignupScreenOne().");
								}
							}
						}
						else
						{
							result += this.DisplayMessage(m_Msg_NoContact);
						}
					}
				}
				else
				{
					result = new Result(this, ErrorCodes.ComponentIsNullFromCompList, ResultSeverity.Error, "AccountContactCollection Component is missing in RenderSignupScreenOne().");
				}
			}
			else
			{
				result = new Result(this, ErrorCodes.FAILEDOperation, ResultSeverity.Error, "AccountKey is missing in RenderSignupScreenOne().");
			}

			return result;
		}

		/// <summary>
		/// Shows the bank account chosen on screen one, then swaps in the direct debit entry
		/// fields. OnClickNext only moves here when a banking key greater than 1 is set.
		/// </summary>
		private Result RenderSignupScreenTwo()
		{
			Result result = Result.Success;

			IAccountDirectDebit compAccountDD = (IAccountDirectDebit)this.CompList.GetByID(m_CompId_AccountDirectDebit);

			if (compAccountDD != null)
			{
				IIdentityBanking identityBank = (IIdentityBanking)this.NewComponent(m_Moniker_IdentityBanking, this.CurrentUser);

				if (identityBank != null)
				{
					// Loads a fresh IdentityBanking by the key stored on the shared component,
					// independent of the copy held in the component.
					identityBank.IdentityBankingKey = compAccountDD.IdentityBankingInformation.IdentityBankingKey;
					result += identityBank.LoadByKey();

					if (result.IsSuccess)
					{
						// default value
						compAccountDD.TransmitDate = identityBank.DirectDebitTransmitDate;
						compAccountDD.EffectiveDate = System.DateTime.Today;
						result += this.SwapView("uccMain", this.PagePath + "/AccountContacts.ascx");

						if (result.IsSuccess)
						{
							GroupArea groupAreaBase = this.FindControl(base.GetDecoratedName(m_MainGroupArea)) as GroupArea;
							if (groupAreaBase != null)
							{
								DynamicGUI gui = new DynamicGUI(groupAreaBase);
								if (gui != null)
								{
									gui.SetParent(m_MainGroupArea);

									Label lblName = new Label();
									lblName.ID = "lblNmae";
									lblName.Text = ServerApplication.Strings.LoadLocalString("LastFirstSSNLastFour", this, new string[] {
										identityBank.Identity.LastName, identityBank.Identity.FirstName, identityBank.Identity.IDLast4 });
									// Every label on this screen uses the same fixed width.
									lblName.Width = Unit.Pixel(AccountDirectDebitSignupApplet.m_Width);

									result += gui.AddLabel(lblName, DynamicGUI.ControlAlignment.TopLeft, true);

									if (result.IsSuccess)
									{
										Label lblRouting = new Label();
										lblRouting.ID = "lblRouting";
										lblRouting.Text = ServerApplication.Strings.LoadLocalString("RoutingNumber", this, new string[] {
											identityBank.BankRoutingNumber.ToString().PadLeft(9, '0') });
										lblRouting.Width = Unit.Pixel(AccountDirectDebitSignupApplet.m_Width);

										gui.AddLabel(lblRouting, DynamicGUI.ControlAlignment.TopLeft, true);
									}

									if (result.IsSuccess)
									{
										Label lblBank = new Label();
										lblBank.ID = "lblBank";

										// Same last-four masking as on screen one.
										string sMaskedAccountNum = "********" +
											identityBank.BankAccountNumber.Substring(identityBank.BankAccountNumber.Length >= 4 ? identityBank.BankAccountNumber.Length - 4 : 0, identityBank.BankAccountNumber.Length >= 4 ? 4 : identityBank.BankAccountNumber.Length);

										lblBank.Text = ServerApplication.Strings.LoadLocalString("BankAccoutTypeNumber", this, new string[] {
											identityBank.Bank.ToString(), identityBank.BankAccountType.ToString(), sMaskedAccountNum });
										lblBank.Width = Unit.Pixel(AccountDirectDebitSignupApplet.m_Width);					

										gui.AddLabel(lblBank, DynamicGUI.ControlAlignment.TopLeft, true);
									}

									if (result.IsSuccess)
									{
										Label lblAddress1 = new Label();
										lblAddress1.ID = "lblAddress1";
										lblAddress1.Text = identityBank.BankAddress;
										lblAddress1.Width = Unit.Pixel(AccountDirectDebitSignupApplet.m_Width);

										gui.AddLabel(lblAddress1, DynamicGUI.ControlAlignment.TopLeft, true);
									}

									if (result.IsSuccess)
									{
										Label lblAddress2 = new Label();
										lblAddress2.ID = "lblAddress2";
										lblAddress2.Text = ServerApplication.Strings.LoadLocalString("CityStateZip", this, new string[] {
											identityBank.BankCity, identityBank.BankState, identityBank.BankZIP });
										lblAddress2.Width = Unit.Pixel(AccountDirectDebitSignupApplet.m_Width);

										gui.AddLabel(lblAddress2, DynamicGUI.ControlAlignment.TopLeft, true);
									}

									if (result.IsSuccess && this.CurrentUser.HasAccess(ACCESSID_UPDATEBANK))
									{
										// The update link ID is suffixed with the banking key;
										// clicking it runs OnClickUpdateBankAccount.
										result += gui.AddLabel("lblUpdateBankAccount_" + identityBank.IdentityBankingKey.ToString(),
											"Update Bank Account", "OnClickUpdateBankAccount",
											true, DynamicGUI.ControlAlignment.TopLeft, true, m_Width, "Update the bank account");
									}

									// RenderDirectDebitInformation
									if (result.IsSuccess)
									{
										// The direct debit fields are added last, after the bank
										// details are on the page.
										result += this.RenderDirectDebitInformation();
									}
								}
								else
								{
									result = new Result(this, ErrorCodes.FAILEDOperation, ResultSeverity.Error, "Dynamic GUI object is missing in RenderSignupScreenTwo().");
								}
							}
							else
							{
								result = new Result(this, ErrorCodes.ControlNotFound, ResultSeverity.Error, "gaMain Group Area Control is missing in RenderSignupScreenTwo().");
							}
						}
						else
						{
							result += new Result(this, ErrorCodes.FAILEDOperation, ResultSeverity.Error, "AccountContacts view is not swapped in RenderSignupScreenTwo().");
						}
					}
				}
				else
				{
					result = new Result(this, ErrorCodes.ComponentIsNull, ResultSeverity.Error, "IdentityBanking Component is missing in RenderSignupScreenTwo().");
				}
			}
			else
			{
				result = new Result(this, ErrorCodes.ComponentIsNullFromCompList, ResultSeverity.Error, "AccountDirectDebit componet is missing from complist in RenderSignupScreenTwo().");
			}

			return result;
		}

		/// <summary>
		/// Looks up a localized message by ID and shows it in an OK-only box. If the string table
		/// is absent, Success is returned and nothing is shown; a null or empty message is not
		/// displayed either. The result returned is the string lookup's, not the message box's.
		/// </summary>
		private Result DisplayMessage(string sMsgID)
		{
			Result result = Result.Success;
			string sMsg = null;

			if (ServerApplication.Strings != null)
			{
				result = ServerApplication.Strings.LoadLocalString(ref sMsg, this, sMsgID);
			}

			if (result.IsSuccess && sMsg != null && sMsg.Length > 0)
			{
				this.OpenMessageBox(sMsg, CmdShowMessageBox.MessageBoxType.OKOnly);
			}

			return result;
		}

		private Result SetControlsOnLoad(IDirectDebitSetup p_oDDSetup)
		{
			Result result = Result.Success;

			// The drop-down must be filled first, because DisplayCycle is fed its selected value.
			// With a first cycle day of 5 the selection is "5" and the description shows the "5th"
			// wording.
			result += this.LoadDDCycle(p_oDDSetup);

			if (result.IsSuccess)
			{
				DropDownBox baseControl = (DropDownBox)this.FindControl("ddbDDCycle");
				result += this.DisplayCycle(Welririx.Core.Converter.CastToInt(baseControl.SelectedValue));
			}

			if (result.IsSuccess)
			{
				IFeatureSwitches featureSwitches = (IFeatureSwitches)ServerApplication.NewComponent("Welririx.Billing.FeatureSwitches", this.CurrentUser);
				if (featureSwitches != null)
				{
					// The donation checkbox and amount box are shown only when the direct debit
					// donation feature switch is activated.
					result += featureSwitches.LoadBySwitchType(BillingFeatureSwitches.DirectDebitDonation);

					CheckBox chkIncludeDonation = this.FindControl("includeDonation") as CheckBox;
					if (chkIncludeDonation != null) { chkIncludeDonation.Visible = featureSwitches.IsActivated; }

					EditBox editDonationAmount = this.FindControl("donationAmount") as EditBox;
					if (editDonationAmount != null) { editDonationAmount.Visible = featureSwitches.IsActivated; }
				}
				else
				{
					result = new Result(this, ErrorCodes.ComponentIsNull, ResultSeverity.Error, "Feature Switches Component is missing in SetControlsOnLoad().");
				}
			}

			return result;
		}

		private Result SetCurrentPage(string p_strPageName)
		{
			Result result = Result.Success;

			// State is saved before the view changes, so InitialLoad on the new page finds the
			// right page name.
			this.SaveStateValue(m_Sate_CurrentPage, p_strPageName);

			result += this.SetViewPage(this.PagePath + "/" + p_strPageName);

			return result;
		}

		private Result RenderDirectDebitInformation()
		{
			Result result = Result.Success;

			// Loads the direct debit setup record whose key is 1 and passes it to
			// SetControlsOnLoad for the cycle drop-down.
			IDirectDebitSetup p_oDDSetup = (IDirectDebitSetup)ServerApplication.NewComponent("Welririx.Billing.DirectDebitSetup", this.CurrentUser);

			if (p_oDDSetup != null)
			{
				DBOperativeCollection operatives = new DBOperativeCollection();
				operatives.Add(new IDOperativeByCommonID("Billing", "DirectDebitSetup.DirectDebitSetupKey", ComparisonOperator.Equal, 1));
				result += p_oDDSetup.Load(operatives);

				// With setup data, the fields control is swapped into uccAccountDirectDebitFields
				// and then initialised.
				if (result.IsSuccess && !result.IsNoDataFound)
				{
					result += this.SwapView("uccAccountDirectDebitFields", this.PagePath + "/AccountDirectDebitFieldsSwap.ascx");

					if (result.IsSuccess)
					{
						result += this.SetControlsOnLoad(p_oDDSetup);
					}
				}
				else if (result.IsNoDataFound)
				{
					// Without setup data, a message is shown and the Save button is hidden.
					result += this.DisplayMessage("DIRECTDEBITSETUP");

					if (result.IsSuccess)
					{
						Button control = this.FindControl("btnSave") as Button;
						if (control != null)
						{
							control.Visible = false;
						}
					}
				}
			}
			else
			{
				result += new Result(this, ErrorCodes.ComponentIsNull, ResultSeverity.Error, "DirectDebitSetup component is null in LoadDDCycle().");
			}

			return result;
		}

		/// <summary>
		/// Returns false, after showing a message, when the entered dates break either rule; a
		/// missing AccountDirectDebit component returns true. The transmit date may not fall before
		/// the bank's direct debit transmit date, comparing days only: a transmit date two days
		/// earlier fails and the box is reset to the bank's date. The expire date is checked only
		/// if the transmit check passed.
		/// </summary>
		public bool ValidateDate()
		{
			bool result = true;

			IAccountDirectDebit compAccountDD = (IAccountDirectDebit)this.CompList.GetByID(m_CompId_AccountDirectDebit);
			if (compAccountDD != null)
			{
				DateTime dtTransmitDate = this.GetControlValueContaining<DateTime>("ebTransmit");

				// An empty transmit box skips the transmit rule.
				if (dtTransmitDate != NullDefault.DateTimeDefault)
				{
					DateTime dtTransmit = dtTransmitDate.Date, dtBankingTransmit = compAccountDD.IdentityBankingInformation.DirectDebitTransmitDate;

					if (dtTransmit.CompareTo(dtBankingTransmit.Date) < 0)
					{
						result = false;
						this.OpenMessageBox(ServerApplication.Strings.LoadLocalString("AccountDebitTransmitCannotBeforeBankAccountDebitTransmitDate", this),
							CmdShowMessageBox.MessageBoxType.Custom, ServerApplication.Strings.LoadLocalString("InvalidateTransmitDate", this), null,
							400, 150, false, null, CmdShowMessageBox.MessageBoxButton.OK);
						this.SetControlValueContaining("ebTransmit", compAccountDD.IdentityBankingInformation.DirectDebitTransmitDate);
					}
				}

				if (result)
				{
					DateTime dtEffective = (DateTime)this.GetControlValueContaining("ebEffectiveDate");
					DateTime dtExpire = (DateTime)this.GetControlValueContaining("ebDirectDebitExpireDate");

					// An empty expire date is allowed; a set one earlier than the effective date
					// fails and the expire box is cleared.
					if (dtExpire != NullDefault.DateTimeDefault)
					{
						if (dtExpire.Date.CompareTo(dtEffective.Date) < 0)
						{
							result = false;
							this.OpenMessageBox(ServerApplication.Strings.LoadLocalString("AccountDirectDebitExpireDateCannotBeforeEffectiveDate", this),
								CmdShowMessageBox.MessageBoxType.Custom, ServerApplication.Strings.LoadLocalString("InvalidateExpireDate", this), null,
								400, 150, false, null, CmdShowMessageBox.MessageBoxButton.OK);
							this.SetControlValueContaining("ebDirectDebitExpireDate", NullDefault.DateTimeDefault);
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Handler for a change of the cycle drop-down; any exception becomes a FAILEDOperation
		/// result.
		/// </summary>
		public Result OnSelectDDCycle()
		{
			Result result = Result.Success;

			try
			{
				int nCycle = Welririx.Core.Converter.CastToInt(this.GetControlValueContaining("ddbDDCycle"));
				result += DisplayCycle(nCycle);
			} catch (Exception e)
			{
				result = new Result(this, ErrorCodes.FAILEDOperation, ResultSeverity.Error, e.Message + " Error in OnSelectDDCycle()");
			}

			return result;
		}

		/// <summary>
		/// Writes the cycle description. Days 1, 21 and 31 take "st", 2 and 22 take "nd", 3 and 23
		/// take "rd", and every other day takes "th", so 11, 12 and 13 read "11th", "12th" and
		/// "13th". For example, 22 becomes "22nd" inside the localized run-day sentence. The
		/// default int value shows the bill-due-date text instead.
		/// </summary>
		private Result DisplayCycle(int nCycle)
		{
			Result result = Result.Success;

			string sDay = NullDefault.StringDefault;

			if (nCycle != NullDefault.IntDefault)
			{
				if (nCycle == 1 || nCycle == 21 || nCycle == 31)
				{
					sDay = nCycle.ToString() + "st";
				}
				else if (nCycle == 2 || nCycle == 22)
				{
					sDay = nCycle.ToString() + "nd";
				}
				else if (nCycle == 3 || nCycle == 23)
				{
					sDay = nCycle.ToString() + "rd";
				}
				else
				{
					sDay = nCycle.ToString() + "th";
				}

				result += this.SetControlValueContaining("ebCycleDescription", ServerApplication.Strings.LoadLocalString("DirectDebitRunDayofMonth", this, new string[] { sDay }));
			}
			else
			{
				result += this.SetControlValueContaining("ebCycleDescription", "Direct Debit on bill due date.");
			}

			return result;
		}

		public Result OnClickUpdateBankAccount()
		{
			Result result = Result.Success;

			IAccountDirectDebit compAccountDD = (IAccountDirectDebit)this.CompList.GetByID(m_CompId_AccountDirectDebit);

			int iBankingKey = compAccountDD.IdentityBankingInformation.IdentityBankingKey;
			// Only a banking key greater than 1 opens the update child applet;
			// OnCloseAddUpdateBankAccount runs when that applet closes.
			if (iBankingKey > 1)
			{
				result += this.CallChildApplet("Welririx.Resources.UpdateBankAccountApplet", new EventDelegate(OnCloseAddUpdateBankAccount), iBankingKey);
			}
			else
			{
				// Without a selected bank account, the no-banking-info message is shown instead.
				result += this.DisplayMessage(m_Msg_NoBankingInfo);
			}

			return result;
		}

		public Result OnClickNext()
		{
			Result result = Result.Success;

			IAccountDirectDebit compAccountDD = (IAccountDirectDebit)this.CompList.GetByID(m_CompId_AccountDirectDebit);

			if (compAccountDD != null)
			{
				// Moving on requires a radio selection, meaning a banking key greater than 1.
				if (compAccountDD.IdentityBankingInformation.IdentityBankingKey > 1)
				{
					result += this.SetCurrentPage(m_Page_SignupScreenTwo);
				}
				else
				{
					result += this.DisplayMessage(m_Msg_NoBankingInfo);
				}
			}
			else
			{
				result += new Result(this, ErrorCodes.ComponentIsNullFromCompList, ResultSeverity.Error, 
					"AccountDirectDebit component is NULL in ClickSignupNext().");
			}

			return result;
		}

		public Result OnClickPrevious()
		{
			Result result = Result.Success;

			// Goes back to screen one, which re-renders the picker with the current selection
			// checked.
			result += this.SetCurrentPage(m_Page_SignupScreenOne);

			return result;
		}

		public Result OnSelectBankingInfoButton()
		{
			Result result = Result.Success;

			IAccountDirectDebit compAccountDD = (IAccountDirectDebit)this.CompList.GetByID(m_CompId_AccountDirectDebit);

			if (compAccountDD != null)
			{
				// SourceID is the ID of the control that raised the event, for example
				// "x_rdBank_42", and the text after "rdBank_" is "42".
				string strBankingInfo = "rdBank_", strIdBank = base.VContext.SourceID;

				// get IdentityBankingKey from sender string
				int nStart = strIdBank.IndexOf(strBankingInfo);
				strIdBank = strIdBank.Substring(nStart + (strBankingInfo.Length));

				// The selection is stored on the shared component, and its banking information is
				// loaded so later steps, such as the transmit date check in ValidateDate, see the
				// chosen account.
				compAccountDD.IdentityBankingInformation.IdentityBankingKey = Welririx.Core.Converter.CastToInt(strIdBank);
				result += compAccountDD.IdentityBankingInformation.LoadByKey();
			}
			else
			{
				result = new Result(this, ErrorCodes.ComponentIsNullFromCompList, ResultSeverity.Error, "AccountDirectDebit Component is missing in OnClickSaveBankAccount().");
			}

			return result;
		}

		/// <summary>
		/// Passes the identities of every loaded contact to the add applet. When the collection is
		/// missing, Success is returned and nothing opens.
		/// </summary>
		public Result OnClickAddBankAccount()
		{
			Result result = Result.Success;

			IAccountContactCollection compAccountContactCol = (IAccountContactCollection)this.CompList.GetByID(m_CompId_AccountContactCollection);

			if (compAccountContactCol != null)
			{
				ArrayList processedIdentities = new ArrayList();

				foreach (IAccountContact contact in compAccountContactCol)
				{
					processedIdentities.Add(contact.Identity);
				}

				result += this.CallChildApplet("Welririx.Resources.AddBankAccountApplet", new EventDelegate(OnCloseAddUpdateBankAccount), processedIdentities);
			}

			return result;
		}

		public Result OnCloseAddUpdateBankAccount(params object[] p_params)
		{
			Result result = Result.Success;

			bool bRefresh = false;

			// Only a first parameter whose text is "Refresh" triggers a reload; anything else,
			// including no parameters, leaves the screen as it is.
			if (p_params.Length > 0)
			{
				if (p_params[0].ToString().Equals("Refresh")) bRefresh = true;
			}

			if (bRefresh)
			{
				IAccountDirectDebit compAccountDD = (IAccountDirectDebit)this.CompList.GetByID(m_CompId_AccountDirectDebit);
				// Reloads the selected bank account, then re-sets the current page so the same
				// screen renders again with the fresh data.
				result += compAccountDD.IdentityBankingInformation.LoadByKey();

				string strCurrentPage = Welririx.Core.Converter.CastToString(this.GetStateValue(m_Sate_CurrentPage));
				result += this.SetCurrentPage(strCurrentPage);
			}

			return result;
		}

		public Result OnClickSave()
		{
			Result result = Result.Success;

			// The && means ValidateDate, with its message boxes, runs only after the page controls
			// validate.
			if (this.ValidatePageControls() && this.ValidateDate())
			{
				IAccountDirectDebit compAccountDD = this.CompList.GetByID(m_CompId_AccountDirectDebit) as IAccountDirectDebit;

				if (compAccountDD != null)
				{
					result += compAccountDD.Add();

					// After a successful add, the modal closes with "Refresh", the same token
					// OnCloseAddUpdateBankAccount treats as a reload request.
					if(result.IsSuccess) result += this.CloseModalView(true, "Refresh");
				}
				else
				{
					result += new Result(this, ErrorCodes.ComponentIsNullFromCompList, ResultSeverity.Error,
						"Account component is NULL in DefaultSaveRule");
				}
			}

			return result;
		}

		public Result OnClickClose()
		{
			Result result = Result.Success;

			// Closing without saving passes "Cancel" to the caller.
			result += this.CloseModalView(true, "Cancel");

			return result;
		}

		/// <summary>
		/// When the box is checked, the amount box is enabled; if the amount is not above the
		/// default, it is filled from the donation setup when that amount is positive. When
		/// unchecked, the amount is set to 0 before the box is disabled.
		/// </summary>
		public Result OnIncludeDonationCheckChange()
		{
			Result result = Result.Success;

			bool bDonation = NullDefault.BoolDefault;
			bDonation = (bool)this.GetControlValueContaining(base.GetDecoratedName("includeDonation"));

			if (bDonation)
			{
				result += this.Page.AddCommand(new CmdSetControlAttribute(base.GetDecoratedName("donationAmount"), "enabled", bDonation));
				decimal dAmountDonation = Welririx.Core.Converter.ConvertToDecimal(GetControlValContaining(base.GetDecoratedName("donationAmount")));

				if (dAmountDonation <= NullDefault.DecimalDefault)
				{
					IDonationSetup donationSetup = (IDonationSetup)ServerApplication.NewComponent("Welririx.Billing.DonationSetup", this.CurrentUser);

					if (donationSetup != null)
					{
						result += donationSetup.GetDonationSetup();
						if (donationSetup.DonationAmount > NullDefault.DecimalDefault)
						{
							result += base.SetControlValueContaining(base.GetDecoratedName("donationAmount"), donationSetup.DonationAmount);
						}
					}
					else
					{
						result += new Result(this, ErrorCodes.ComponentIsNull, ResultSeverity.Error,
							"Donation Setup component is NULL in OnIncludeDonationChange()");
					}
				}
			}
			else
			{
				result += base.SetControlValueContaining(base.GetDecoratedName("donationAmount"), 0);

				if (result.IsSuccess)
				{
					result += this.Page.AddCommand(new CmdSetControlAttribute(base.GetDecoratedName("donationAmount"), "enabled", bDonation));
				}
			}

			return result;
		}
		#endregion
	}
}

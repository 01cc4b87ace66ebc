/*
 * An ASP.NET user control that holds edit boxes, drop-down boxes, a group area and a check box as
 * protected fields, and runs no code when the page loads.
 */
using System;
using System.Web.UI;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing {
    public class AccountDirectDebitFieldsSwap : UserControl {
        /// <summary>
        /// ASP.NET fills these fields from child controls whose IDs match the field names, and a
        /// field with no matching control stays null.
        /// </summary>
        protected GroupArea gaBankingFields;
        protected EditBox ebRoutingNo;
        protected EditBox ebMaximumAmount;
        protected EditBox ebBank;
        protected EditBox ebBranch;
        protected EditBox ebAccountName;
        protected EditBox ebAccountNo;
        protected EditBox ebEffectiveDate;
        protected EditBox ebTransmit;
        protected DropDownBox ddbAccountType;
        protected DropDownBox ddbStatus;
        protected EditBox ebDirectDebitExpireDate;
        protected EditBox ebExpireReason;
        protected CheckBox includeDonation;

        protected void Page_Load(object sender, EventArgs e) { }
    }
}

/*
 * Lets the user pick which contact fields make two contacts duplicates. On OK each checked box is
 * matched to its field key in a fixed table, and the keys are stored in m_objArrList. If nothing
 * is checked, the dialog stays open and the stored keys and flag are not changed.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using log4net;
using SysFramework.Tools;

namespace MailMigrationWizard.View
{
    /// <summary>
    /// Chooses the fields that make two contacts duplicates; OK lists their keys in m_objArrList.
    /// </summary>
    public class DupContactsFields : Form
    {
        private const string CLASS_NAME = "DupContactsFields";
        private static ILog m_objLogFile = LogManager.GetLogger("DupContactsFields");
        public CheckBox chkBoxFullName = ViewLayout.NewCheckBox("Full name", true);
        public CheckBox chkBoxMailAddr = ViewLayout.NewCheckBox("E-mail address", true);
        public CheckBox chkBoxMobileNo = ViewLayout.NewCheckBox("Mobile phone", true);
        public CheckBox chkBoxJobTitle = ViewLayout.NewCheckBox("Job title", false);
        public CheckBox chkBusinessAddr = ViewLayout.NewCheckBox("Business address", false);
        public CheckBox chkBoxHomePhNo = ViewLayout.NewCheckBox("Home phone", false);
        public CheckBox chkBoxLocation = ViewLayout.NewCheckBox("Location", false);
        public CheckBox chkBoxCategories = ViewLayout.NewCheckBox("Categories", false);
        public CheckBox chkBoxCompany = ViewLayout.NewCheckBox("Company", false);
        public CheckBox chkBoxBirthDay = ViewLayout.NewCheckBox("Birthday", false);
        public CheckBox chkBoxBussinessFaxNo = ViewLayout.NewCheckBox("Business fax", false);
        public CheckBox chkBoxBussinessPhNo = ViewLayout.NewCheckBox("Business phone", false);
        public bool ISFilterApplied = false;
        /// <summary>
        /// Replaced by a new list on each valid OK, so a reference taken earlier keeps the old
        /// keys.
        /// </summary>
        public ArrayList m_objArrList = new ArrayList();

        public DupContactsFields()
        {
            ClientSize = new Size(360, 260);
            FlowLayoutPanel objColumn = ViewLayout.Column(this);
            ViewLayout.AddRow(objColumn, chkBoxFullName, chkBoxMailAddr, chkBoxMobileNo);
            ViewLayout.AddRow(objColumn, chkBoxJobTitle, chkBusinessAddr, chkBoxHomePhNo);
            ViewLayout.AddRow(objColumn, chkBoxLocation, chkBoxCategories, chkBoxCompany);
            ViewLayout.AddRow(objColumn, chkBoxBirthDay, chkBoxBussinessFaxNo, chkBoxBussinessPhNo);
            ViewLayout.AddOkCancel(this, objColumn, btnOk_Click);
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // Each row pairs a check box with its field key; keys are collected in table
                // order. With the default boxes this gives FullName, Email1Address,
                // MobileTelephoneNumber.
                object[,] objArrFields = {
                    { chkBoxFullName, "FullName" }, { chkBoxMailAddr, "Email1Address" }, { chkBoxMobileNo, "MobileTelephoneNumber" },
                    { chkBoxJobTitle, "JobTitle" }, { chkBusinessAddr, "BusinessAddress" }, { chkBoxHomePhNo, "HomeTelephoneNumber" },
                    { chkBoxLocation, "Location" }, { chkBoxCategories, "Categories" }, { chkBoxCompany, "CompanyName" },
                    { chkBoxBirthDay, "Birthday" }, { chkBoxBussinessFaxNo, "BusinessFaxNumber" }, { chkBoxBussinessPhNo, "BusinessTelephoneNumber" } };
                ArrayList objKeys = new ArrayList();
                for (int iIndex = 0; iIndex < objArrFields.GetLength(0); iIndex++)
                {
                    if (((CheckBox)objArrFields[iIndex, 0]).Checked)
                        objKeys.Add(objArrFields[iIndex, 1]);
                }
                // An empty selection is refused, so ISFilterApplied never goes true with no keys.
                if (objKeys.Count == 0)
                {
                    SysUtil.ShowAlert(ResourceFile.APP_NAME, ResourceFile.SELECT_ATLEAST_ONE_DUPLICATE_CONTACT, Choice.OK, IconType.Error);
                    return;
                }
                // Assigned only after the check above, so a refused OK leaves the previous keys in
                // place.
                m_objArrList = objKeys;
                ISFilterApplied = true;
                Close();
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->btnOk_Click: ", ex);
            }
        }
    }
}

/*
 * Builds the Office 365 export options page on top of ExportOptionsView. It has a grid bound to
 * the shared table of selected mailbox files for each file's user id and password, an
 * impersonation checkbox with administrator credentials, and the common and filter rows wired to
 * presenter handlers. GetInvalidInputMessage decides which credentials are required from the
 * checkbox.
 */
using System.Drawing;
using System.Windows.Forms;
using MailMigrationWizard.Presenter;

namespace MailMigrationWizard.View
{
    /// <summary>
    /// The options of an Office 365 export: each mailbox file's Office 365 user id and password,
    /// or the administrator's credentials to impersonate the users with.
    /// </summary>
    public class ExportToOffice365 : ExportOptionsView
    {
        private ExportToOffice365Presenter m_objPresenter;
        public CheckBox chkAdvOptions;
        public DataGridView dtGrdVwUsers = new DataGridView();
        public CheckBox chkUserImpersonation = ViewLayout.NewCheckBox("Impersonate the users:", false);
        public TextBox txtAdminUserID = ViewLayout.NewTextBox(150);
        public TextBox txtAdminPassword = ViewLayout.NewTextBox(100);

        public ExportToOffice365()
        {
            m_objPresenter = new ExportToOffice365Presenter(this);
            chkAdvOptions = m_chkAdvanced;
            txtAdminPassword.UseSystemPasswordChar = true;
            dtGrdVwUsers.Size = new Size(620, 120);
            dtGrdVwUsers.AllowUserToAddRows = false;
            dtGrdVwUsers.DataSource = m_objSelNSFDataTable;
            ViewLayout.AddRow(m_objColumn, ViewLayout.NewLabel("Office 365 user id and password of each mailbox file:"));
            ViewLayout.AddRow(m_objColumn, dtGrdVwUsers);
            ViewLayout.AddRow(m_objColumn, chkUserImpersonation, ViewLayout.NewLabel("Admin user id"), txtAdminUserID, ViewLayout.NewLabel("Password"), txtAdminPassword);
            AddCommonRows(m_objPresenter.AdvSettings);
            // Each filter row gets the presenter setter for its item type: mail, calendar, task,
            // journal and contact.
            AddFilterRows(m_objPresenter.SetMailFilter, m_objPresenter.SetCalFilter, m_objPresenter.SetTaskFilter, m_objPresenter.SetJournalFilter, m_objPresenter.SetContFilter);
        }

        protected override string GetInvalidInputMessage()
        {
            // Commits the cell being edited and then the current row, so the checks below see the
            // values just typed.
            dtGrdVwUsers.EndEdit();
            BindingContext[m_objSelNSFDataTable].EndCurrentEdit();
            // A user id is needed for every row, with or without impersonation.
            if (HasEmptyCell(m_objSelNSFDataTable, "UserId"))
                return ResourceFile.ENTER_OFFICE365_USERID_TO_NSF;
            // With impersonation, the administrator id and password are required and the rows'
            // passwords may stay empty. For example, checked with blank row passwords and both
            // admin fields filled gives null.
            if (chkUserImpersonation.Checked && (txtAdminUserID.Text.Trim().Length == 0 || txtAdminPassword.Text.Length == 0))
                return ResourceFile.ENTER_OFFICE365_ADMINID_PASS;
            // Without impersonation, every row needs its own password.
            if (!chkUserImpersonation.Checked && HasEmptyCell(m_objSelNSFDataTable, "Password"))
                return ResourceFile.ENTER_OFFICE365_CRED_TO_NSF;
            return null;
        }
    }
}

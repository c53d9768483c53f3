/*
 * Builds the Exchange export options page on top of ExportOptionsView. The page has a version list
 * filled from the ExchangeVer enum names, server and administrator credential boxes, and a grid
 * bound to the shared table of selected mailbox files, where each row's UserId is typed. The
 * presenter is created first because its AdvSettings handler is passed to AddCommonRows.
 * GetInvalidInputMessage returns the message of the first missing entry, or null when all are
 * present. GetCredentials turns the same entries into an ExchangeUserCredentials and expects a
 * version to be selected, as the check requires.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MailMigrationWizard.Presenter;
using TORTEZA.ADExchangeManager;
using TORTEZA.Writer.SysWriterCommon;

namespace MailMigrationWizard.View
{
    /// <summary>
    /// The options of an Exchange export: the server version and name, the administrator's
    /// credentials and the Exchange mailbox of each mailbox file.
    /// </summary>
    public class ExportToExchange : ExportOptionsView
    {
        private ExportToExchangePresenter m_objPresenter;
        public CheckBox chkAdvOptions;
        public ComboBox cmbExchangeVersion = new ComboBox();
        public TextBox txtServerName = ViewLayout.NewTextBox(200);
        public TextBox txtAdminUserID = ViewLayout.NewTextBox(200);
        public TextBox txtAdminPassword = ViewLayout.NewTextBox(140);
        public DataGridView dtGrdVwMailboxes = new DataGridView();

        public ExportToExchange()
        {
            m_objPresenter = new ExportToExchangePresenter(this);
            chkAdvOptions = m_chkAdvanced;
            // DropDownList limits Text to one of the item names, or "" when nothing is selected.
            cmbExchangeVersion.DropDownStyle = ComboBoxStyle.DropDownList;
            // The items are the enum names themselves, so the selected Text can be parsed back
            // with Enum.Parse and compared with ExchangeVer.Exchange_Server_2003.ToString().
            cmbExchangeVersion.Items.AddRange(Enum.GetNames(typeof(ExchangeVer)));
            cmbExchangeVersion.Width = 200;
            txtAdminPassword.UseSystemPasswordChar = true;
            dtGrdVwMailboxes.Size = new Size(620, 120);
            dtGrdVwMailboxes.AllowUserToAddRows = false;
            // Edits in the grid go straight into m_objSelNSFDataTable, the table the base class
            // holds.
            dtGrdVwMailboxes.DataSource = m_objSelNSFDataTable;
            // Hides a Password column after each binding if the table has one. The Contains check
            // matters because Columns["Password"] gives null for a table without that column, and
            // setting Visible on it would throw.
            dtGrdVwMailboxes.DataBindingComplete += (s, e) => { if (dtGrdVwMailboxes.Columns.Contains("Password")) dtGrdVwMailboxes.Columns["Password"].Visible = false; };
            ViewLayout.AddRow(m_objColumn, ViewLayout.NewLabel("Exchange version"), cmbExchangeVersion, ViewLayout.NewLabel("Server"), txtServerName);
            ViewLayout.AddRow(m_objColumn, ViewLayout.NewLabel("Admin user id"), txtAdminUserID, ViewLayout.NewLabel("Password"), txtAdminPassword);
            ViewLayout.AddRow(m_objColumn, ViewLayout.NewLabel("Exchange mailbox (UserId) of each mailbox file:"));
            ViewLayout.AddRow(m_objColumn, dtGrdVwMailboxes);
            AddCommonRows(m_objPresenter.AdvSettings);
        }

        protected override string GetInvalidInputMessage()
        {
            // Commits the cell still being edited to the grid, and then the current row to the
            // table, so HasEmptyCell sees the value the user just typed.
            dtGrdVwMailboxes.EndEdit();
            BindingContext[m_objSelNSFDataTable].EndCurrentEdit();
            if (cmbExchangeVersion.SelectedIndex < 0)
                return ResourceFile.SELECT_EXCHANGE_VERSION;
            // Only Exchange Server 2003 may leave the server name empty. Server and user id are
            // trimmed but the password is not, so a password of two spaces passes while a user id
            // of two spaces fails.
            bool bNeedsServer = cmbExchangeVersion.Text != ExchangeVer.Exchange_Server_2003.ToString();
            if ((bNeedsServer && txtServerName.Text.Trim().Length == 0) || txtAdminUserID.Text.Trim().Length == 0 || txtAdminPassword.Text.Length == 0)
                return ResourceFile.EXCH_ADMIN_CREDENTIAL_NOT_SUBMIT;
            // Every mailbox file row needs its Exchange UserId.
            if (HasEmptyCell(m_objSelNSFDataTable, "UserId"))
                return ResourceFile.ENTER_EXCHMAILBOX_TO_NSF;
            return null;
        }

        /// <summary>
        /// The Exchange version, server and administrator's credentials the user entered.
        /// </summary>
        public ExchangeUserCredentials GetCredentials()
        {
            ExchangeUserCredentials objCredentials = new ExchangeUserCredentials();
            // With no version selected, Text is "" and Enum.Parse throws.
            objCredentials.ExchangeVersion = (ExchangeVer)Enum.Parse(typeof(ExchangeVer), cmbExchangeVersion.Text);
            objCredentials.exchServerName = txtServerName.Text.Trim();
            // The password is kept untrimmed, as the validation checked it.
            objCredentials.UserAdmin = new Credentials(txtAdminUserID.Text.Trim(), txtAdminPassword.Text);
            return objCredentials;
        }
    }
}

/*
 * Builds the options page for a PST or MBOX export. It has a destination folder with a Browse
 * button, and a split row (checkbox, size and MB/GB unit) that ShowSplitOptions hides for formats
 * without splitting. GetInvalidInputMessage requires an existing folder, and a positive whole
 * split size when splitting is checked. GetFilterOptions adds the split settings to the options
 * the base class builds.
 */
using System;
using System.IO;
using System.Windows.Forms;
using MailMigrationWizard.Presenter;

namespace MailMigrationWizard.View
{
    /// <summary>
    /// The options of a PST or MBOX export: the destination folder, and for PST the split size.
    /// </summary>
    public class ExportToPST : ExportOptionsView
    {
        private const string CLASS_NAME = "ExportToPST";
        private ExportToPSTPresenter m_objPresenter;
        public CheckBox chkAdvSettings;
        public TextBox txtDestPath = ViewLayout.NewTextBox(320);
        public CheckBox chkSplitPST = ViewLayout.NewCheckBox("Split PST at", false);
        public TextBox txtSplitSize = ViewLayout.NewTextBox(60);
        public ComboBox cmbSplitType = new ComboBox();
        /// <summary>
        /// The split row is kept so ShowSplitOptions can hide the whole row, not only its controls.
        /// </summary>
        private FlowLayoutPanel m_objSplitRow;

        public ExportToPST()
        {
            m_objPresenter = new ExportToPSTPresenter(this);
            chkAdvSettings = m_chkAdvanced;
            cmbSplitType.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbSplitType.Items.AddRange(new object[] { "MB", "GB" });
            // The unit defaults to GB, the second item.
            cmbSplitType.SelectedIndex = 1;
            cmbSplitType.Width = 60;
            ViewLayout.AddRow(m_objColumn, ViewLayout.NewLabel("Destination folder"), txtDestPath, ViewLayout.NewButton("Browse...", btnBrowse_Click));
            // AddRow returns the row panel, which is stored here for hiding.
            m_objSplitRow = ViewLayout.AddRow(m_objColumn, chkSplitPST, txtSplitSize, cmbSplitType);
            AddCommonRows(m_objPresenter.AdvSettings);
            AddFilterRows(m_objPresenter.SetMailFilter, m_objPresenter.SetCalFilter, m_objPresenter.SetTaskFilter, m_objPresenter.SetJournalFilter, m_objPresenter.SetContFilter);
        }

        /// <summary>
        /// Shows the split options, which only a PST export has.
        /// </summary>
        public void ShowSplitOptions(bool p_bShow)
        {
            m_objSplitRow.Visible = p_bShow;
            // Unchecking on hide makes GetFilterOptions report ISSplitPST as false. This way a
            // split chosen while the row was shown is not carried into a format without one.
            if (!p_bShow)
                chkSplitPST.Checked = false;
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            try
            {
                FolderBrowserDialog objDialog = new FolderBrowserDialog();
                // The path changes only on OK; cancelling keeps the current text.
                if (objDialog.ShowDialog() == DialogResult.OK)
                    txtDestPath.Text = objDialog.SelectedPath;
            }
            catch (Exception ex)
            {
                // Failures are only logged; the user sees no message.
                m_objLogFile.Error(CLASS_NAME + "->btnBrowse_Click: ", ex);
            }
        }

        protected override string GetInvalidInputMessage()
        {
            int iSize;
            // The folder must already exist; it is not created here.
            if (string.IsNullOrEmpty(txtDestPath.Text.Trim()) || !Directory.Exists(txtDestPath.Text.Trim()))
                return ResourceFile.SELECT_VALID_DESTINATION_PATH;
            // When splitting is checked, "0", "-5" and "1.5" are all rejected. When it is
            // unchecked, the size text is not checked at all.
            if (chkSplitPST.Checked && (!int.TryParse(txtSplitSize.Text.Trim(), out iSize) || iSize <= 0))
                return ResourceFile.ENTER_SPLIT_VALUE;
            return null;
        }

        public override FilterOptions GetFilterOptions()
        {
            // The base options are taken first. If setting the split fields throws, the partly
            // filled object is still returned.
            FilterOptions objOptions = base.GetFilterOptions();
            try
            {
                objOptions.ISSplitPST = chkSplitPST.Checked;
                // With DropDownList the text is "MB" or "GB".
                objOptions.SplitType = cmbSplitType.Text;
                // TryParse stores 0 in Splitlimit when the text is not a whole number. An
                // unchecked split with junk in the box therefore gives 0 rather than an error.
                int.TryParse(txtSplitSize.Text.Trim(), out objOptions.Splitlimit);
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->GetFilterOptions: ", ex);
            }
            return objOptions;
        }
    }
}

/*
 * The source page lists mailbox files in a single-column, read-only grid, with buttons for adding
 * files, adding a folder, removing a file and choosing a names file. Each button click calls the
 * matching NSFSourcePresenter method. The presenter is given this view, and the grid and buttons
 * are public so it can reach them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MailMigrationWizard.Presenter;

namespace MailMigrationWizard.View
{
    /// <summary>
    /// The list of mailbox files to migrate, with the buttons that add and remove them.
    /// </summary>
    public class NSFSourceView : UserControl
    {
        private NSFSourcePresenter m_objPresenter;
        public DataGridView NSFGridView = new DataGridView();
        public Button btnAddFiles;
        public Button btnAddFolder;
        public Button btnRemove;
        public Button btnNamesFile;

        public NSFSourceView()
        {
            m_objPresenter = new NSFSourcePresenter(this);
            Dock = DockStyle.Fill;
            // NSFFilePath is the column name by which cells of this column can be looked up.
            NSFGridView.Columns.Add("NSFFilePath", "Mailbox file");
            NSFGridView.Columns[0].Width = 600;
            NSFGridView.AllowUserToAddRows = false;
            NSFGridView.ReadOnly = true;
            // Full-row selection makes a click select the whole file entry.
            NSFGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            NSFGridView.Size = new Size(640, 240);
            // Each lambda reads m_objPresenter when clicked, not when it is created.
            btnAddFiles = ViewLayout.NewButton("Add Files...", (s, e) => m_objPresenter.AddFiles());
            btnAddFolder = ViewLayout.NewButton("Add Folder...", (s, e) => m_objPresenter.AddFolder());
            btnRemove = ViewLayout.NewButton("Remove", (s, e) => m_objPresenter.RemoveFile());
            btnNamesFile = ViewLayout.NewButton("Names File...", (s, e) => m_objPresenter.AddNamesFile());
            // Remove starts disabled, as the list starts empty.
            btnRemove.Enabled = false;
            FlowLayoutPanel objColumn = ViewLayout.Column(this);
            ViewLayout.AddRow(objColumn, NSFGridView);
            ViewLayout.AddRow(objColumn, btnAddFiles, btnAddFolder, btnRemove, btnNamesFile);
        }
    }
}

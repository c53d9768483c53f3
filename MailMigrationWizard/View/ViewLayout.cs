/*
 * Static helpers that build the wizard's pages and dialogs. Column fills a parent with a vertical
 * flow panel, and AddRow appends a horizontal, auto-sized panel to it. Rows appear top-down in the
 * order they are added. The New methods create controls with common settings, and AddOkCancel adds
 * a dialog's button row and sets its accept and cancel keys.
 */
using System;
using System.Windows.Forms;

namespace MailMigrationWizard.View
{
    /// <summary>
    /// Lays the wizard's controls out plainly: a column of rows, each row a line of controls.
    /// </summary>
    internal static class ViewLayout
    {
        /// <summary>
        /// Fills p_objParent with a scrolling top-down column.
        /// </summary>
        internal static FlowLayoutPanel Column(Control p_objParent)
        {
            FlowLayoutPanel objColumn = new FlowLayoutPanel();
            objColumn.FlowDirection = FlowDirection.TopDown;
            // With wrapping off the column stays single, and AutoScroll adds a scrollbar when the
            // rows are taller than the parent.
            objColumn.WrapContents = false;
            objColumn.AutoScroll = true;
            objColumn.Dock = DockStyle.Fill;
            p_objParent.Controls.Add(objColumn);
            return objColumn;
        }

        /// <summary>
        /// Adds a row holding p_objControls to p_objColumn.
        /// </summary>
        internal static FlowLayoutPanel AddRow(FlowLayoutPanel p_objColumn, params Control[] p_objControls)
        {
            FlowLayoutPanel objRow = new FlowLayoutPanel();
            // The row sizes to its controls. With wrapping off they stay on one line even past the
            // column's width, where the column's scrolling takes over.
            objRow.AutoSize = true;
            objRow.WrapContents = false;
            // Controls are placed left to right in argument order.
            objRow.Controls.AddRange(p_objControls);
            p_objColumn.Controls.Add(objRow);
            // The row is returned so callers can hide it later, as ExportToPST does with its split
            // row.
            return objRow;
        }

        internal static CheckBox NewCheckBox(string p_strText, bool p_bChecked)
        {
            CheckBox objCheckBox = new CheckBox();
            objCheckBox.Text = p_strText;
            objCheckBox.Checked = p_bChecked;
            objCheckBox.AutoSize = true;
            return objCheckBox;
        }

        internal static Label NewLabel(string p_strText)
        {
            Label objLabel = new Label();
            objLabel.Text = p_strText;
            objLabel.AutoSize = true;
            // Adds 6 pixels above the text, moving it down relative to the controls beside it in a
            // row.
            objLabel.Padding = new Padding(0, 6, 0, 0);
            return objLabel;
        }

        internal static TextBox NewTextBox(int p_iWidth)
        {
            TextBox objTextBox = new TextBox();
            objTextBox.Width = p_iWidth;
            return objTextBox;
        }

        internal static Button NewButton(string p_strText, EventHandler p_objClick)
        {
            Button objButton = new Button();
            objButton.Text = p_strText;
            objButton.AutoSize = true;
            objButton.Click += p_objClick;
            return objButton;
        }

        /// <summary>
        /// Adds OK and Cancel buttons to a dialog; OK runs p_objOk, Cancel closes it.
        /// </summary>
        internal static void AddOkCancel(Form p_objForm, FlowLayoutPanel p_objColumn, EventHandler p_objOk)
        {
            Button btnOk = NewButton("OK", p_objOk);
            // As the form's CancelButton, Cancel is also clicked by Esc, and OK by Enter as the
            // AcceptButton. OK does not close the form by itself; p_objOk must do that if needed.
            Button btnCancel = NewButton("Cancel", (s, e) => p_objForm.Close());
            AddRow(p_objColumn, btnOk, btnCancel);
            p_objForm.AcceptButton = btnOk;
            p_objForm.CancelButton = btnCancel;
            p_objForm.StartPosition = FormStartPosition.CenterParent;
            // Every dialog built this way is titled with MessageClass.strAppName.
            p_objForm.Text = MessageClass.strAppName;
        }
    }
}

/*
 * Shows a dialog with an include check box and a From/To date range for one kind of item, and
 * refuses OK when the range runs backwards. Each subclass passes its item wording and
 * invalid-range message to the base, then gives the base's check box and pickers its own public
 * names.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using log4net;
using SysFramework.Tools;

namespace MailMigrationWizard.View
{
    /// <summary>
    /// A date filter dialog: an include-date check box and a From / To range. OK refuses a From later than To.
    /// </summary>
    public class DateFilterForm : Form
    {
        private const string CLASS_NAME = "DateFilterForm";
        private static ILog m_objLogFile = LogManager.GetLogger("DateFilterForm");
        protected CheckBox m_chkIncludeDate;
        public DateTimePicker dtFrom;
        public DateTimePicker dtTo;
        /// <summary>
        /// True only after a valid OK; Cancel leaves it false.
        /// </summary>
        public bool ISFilterApplied = false;
        private string m_strInvalidMessage;

        public DateFilterForm(string p_strItems, string p_strInvalidMessage)
        {
            m_strInvalidMessage = p_strInvalidMessage;
            ClientSize = new Size(360, 160);
            FlowLayoutPanel objColumn = ViewLayout.Column(this);
            m_chkIncludeDate = ViewLayout.NewCheckBox("Include only " + p_strItems + " dated between", false);
            dtFrom = new DateTimePicker();
            dtTo = new DateTimePicker();
            ViewLayout.AddRow(objColumn, m_chkIncludeDate);
            ViewLayout.AddRow(objColumn, ViewLayout.NewLabel("From"), dtFrom);
            ViewLayout.AddRow(objColumn, ViewLayout.NewLabel("To"), dtTo);
            ViewLayout.AddOkCancel(this, objColumn, btnOk_Click);
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // Only the calendar dates are compared, so any time of day is ignored and From
                // equal to To is allowed. The check is skipped when the box is unchecked.
                if (m_chkIncludeDate.Checked && dtFrom.Value.Date > dtTo.Value.Date)
                {
                    SysUtil.ShowAlert(ResourceFile.APP_NAME, m_strInvalidMessage, Choice.OK, IconType.Error);
                    return;
                }
                ISFilterApplied = true;
                Close();
            }
            catch (Exception ex)
            {
                m_objLogFile.Error(CLASS_NAME + "->btnOk_Click: ", ex);
            }
        }
    }

    public class MailFilters : DateFilterForm
    {
        public CheckBox chkBoxIncldDate;
        public DateTimePicker dtEmailFrom;
        public DateTimePicker dtEmailTo;

        public MailFilters() : base("mails", ResourceFile.INVALID_EMAIL_FILTER)
        {
            // These fields are the same objects as the base controls, so reading either name gives
            // the same state.
            chkBoxIncldDate = m_chkIncludeDate;
            dtEmailFrom = dtFrom;
            dtEmailTo = dtTo;
        }

        public DateTime EmailFrom
        {
            // Returns the picker's full value, time of day included.
            get { return dtEmailFrom.Value; }
        }

        public DateTime EmailTo
        {
            get { return dtEmailTo.Value; }
        }
    }

    public class CalendarFilters : DateFilterForm
    {
        public CheckBox chkBoxIncldDate;

        public CalendarFilters() : base("calendar items", ResourceFile.INVALID_CALENDAR_FILTER)
        {
            chkBoxIncldDate = m_chkIncludeDate;
        }
    }

    public class TaskFilter : DateFilterForm
    {
        public CheckBox chkIncldDate;

        public TaskFilter() : base("tasks", ResourceFile.INVALID_TASK_FILTER)
        {
            chkIncldDate = m_chkIncludeDate;
        }
    }

    public class JournalFilters : DateFilterForm
    {
        public CheckBox chkIncldDate;

        public JournalFilters() : base("journal entries", ResourceFile.INVALID_JOURNAL_FILTER)
        {
            chkIncldDate = m_chkIncludeDate;
        }
    }
}

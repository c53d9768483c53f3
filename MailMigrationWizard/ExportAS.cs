namespace MailMigrationWizard
{
    /// <summary>
    /// The format an export is written as.
    /// </summary>
    public enum ExportAS
    {
        /// <summary>
        /// Same order as Target, because MainForm converts between the two with a plain cast.
        /// </summary>
        PST,
        MBOX,
        OFFICE365,
        EXCHANGE
    }
}

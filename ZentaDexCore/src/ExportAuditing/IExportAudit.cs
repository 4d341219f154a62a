namespace ZentaDex.Core.ExportAuditing
{
    /// <summary>
    /// Where an export audit is recorded.
    /// </summary>
    interface IExportAudit
    {
        bool AuditRequired();
        void RunAudit(ExportAudit oExportAudit);
    }
}

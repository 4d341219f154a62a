/*
 * Runs an export audit by passing it to the given audit driver.
 */
namespace ZentaDex.Core.ExportAuditing
{
  class ExportAuditor
  {
    public void RunAudit(ExportAudit oExportAudit, IExportAudit oExportAuditDriver)
    {
      oExportAuditDriver.RunAudit(oExportAudit);
    }
  }
}

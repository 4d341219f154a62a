/*
 * Data holder for one usage criterion. SaveUserAuditSettings reads its Enabled, Exists, IDX,
 * ReportIdx, UserOrGroup, IsGroup, TimeSpan and CriteriaValue to choose whether to update, insert
 * or delete it.
 */
namespace ZentaDex.Core.UserAuditing
{
    internal class UserAuditCriteria
    {
        public bool Exists { get; set; }
        public bool IsGroup { get; set; }
        public string UserOrGroup { get; set; }
        public bool Enabled { get; set; }
        public string ReportType { get; set; }
        public int ReportIdx { get; set; }
        public int IDX { get; set; }
        public int CriteriaValue { get; set; }
        public int TimeSpan { get; set; }
        public int UnitsId { get; set; }
    }
}

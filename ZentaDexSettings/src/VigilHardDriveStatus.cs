/*
 * Carries one drive's reported index, temperature and identity strings, plus a percentage-used
 * figure for NVMe drives; it holds data only.
 */
namespace ZentaDex.Settings
{
    public class VigilHardDriveStatus
    {
        public int Index { get; set; }
        public int Temperature { get; set; }
        public string Model { get; set; } = "";
        public string Serial { get; set; } = "";
        public string Firmware { get; set; } = "";
        public bool IsNvme { get; set; }
        public int NvmePercentageUsed { get; set; }
    }
}

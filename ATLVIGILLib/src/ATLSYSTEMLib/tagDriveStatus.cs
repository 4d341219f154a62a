/*
 * Mutable value record holding one drive's index, temperature and identifying strings, all as
 * public fields.
 */
namespace ATLSYSTEMLib
{
    public struct tagDriveStatus
    {
        public int nDriveIndex;
        public int nTemperature;
        public string sDriveModel;
        public string sDriveSerial;
        public string sDriveLetter;
        public string sDriveFirmware;
    }
}

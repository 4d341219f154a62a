/*
 * Declares the shared contracts for alarm handling: enums for persistence mode, alarm kind, custom
 * payload format and alarm grid columns, plus interfaces for an alarm record, an alarm manager and
 * a sortable grid row. No behaviour is defined here. Several members pass IntPtr values rather
 * than typed objects, so callers must know what each pointer refers to.
 */
using System;

namespace ATLALARMSLib
{
    /// <summary>
    /// IAlarmManager.SetPersistenceType takes one of these values together with a log data source
    /// string.
    /// </summary>
    public enum EnumAlarmPersistenceType
    {
        eAlarmPersistNone = 0,
        eAlarmPersistFile = 1,
        eAlarmPersistDB = 2
    }

    public enum EnumAlarmType
    {
        atUnknownAlarm = -1,
        atDigitalInputAlarm = 0,
        atMotionAlarm = 1,
        atNetworkStatusAlarm = 2,
        atVPOSAlarm = 3,
        /// <summary>
        /// atVAFirst to atVALast reserves the block 101 to 200, which is 100 values.
        /// </summary>
        atVAFirst = 101,
        atVALast = 200,
        /// <summary>
        /// This is one past atVALast, so an array of 201 entries can be indexed by every value from
        /// 0 to 200.
        /// </summary>
        atNumAlarmTypes = 201,
        /// <summary>
        /// These aliases share the values 0 and 1 with the names above, so a switch that lists both
        /// an alias and its original gets a duplicate case error.
        /// </summary>
        enumAlarmDITrigger = atDigitalInputAlarm,
        enumAlarmMotion = atMotionAlarm
    }

    public enum EnumCustomAlarmDataType
    {
        eUnknownCustomAlarmData = -1,
        eJPGCustomAlarmData = 0
    }

    public enum EnumServerAlarmColumns
    {
        eAlarmThumbnail = 0,
        eServerName = 1,
        eAlarmType = 2,
        eInputNumber = 3,
        eCameras = 4,
        eAlarmStartTime = 5,
        eAlarmEndTime = 6,
        eAlarmDescription = 7,
        /// <summary>
        /// This equals the count of the columns above (0 to 7), so it can size a column array.
        /// </summary>
        eNumAlarmColumns = 8
    }

    public interface IAlarm
    {
        string AlarmGUID { get; set; }
        string CameraNumbers { get; set; }
        bool IsMetaData { get; set; }
        EnumAlarmType AlarmType { get; set; }
        string ServerGUID { get; set; }
        int AlarmInput { get; set; }
        long StartTime { get; set; }
        long EndTime { get; set; }
        bool Acknowledged { get; set; }
        string SiteName { get; set; }
        string ServerName { get; set; }
        string ServerIP { get; set; }
        /// <summary>
        /// CustomText, CustomBinary and BinaryLength are read-only, so the payload is changed only
        /// through the two Set methods.
        /// </summary>
        string CustomText { get; }
        void SetCustomText(string pNewVal);
        IntPtr CustomBinary { get; }
        void SetCustomBinary(IntPtr pNewVal);
        int BinaryLength { get; }
        EnumCustomAlarmDataType CustomDataType { get; }
        IntPtr Delegate { get; }
        string AlarmTypeString { get; }
        string AlarmInputString { get; }
        string MetaData { get; set; }
        void FromRS(IntPtr rs);
        int SortColumn { get; set; }
        string Key { get; }
        string GridString { get; }
        Alarm Clone();
        bool IncludesCamera(int CameraNumber);
        string ServerString { get; }
        int VARuleID { get; }
        long NewStartTime { get; set; }
        long NewEndTime { get; set; }
        string AlarmDescription { get; }
        bool HasTimeZoneInfo { get; }
        double StandardTimeZone { get; }
        bool DayLightSavings { get; }
    int Priority { get; set; }
    string Notes { get; set; }
}

    public interface IAlarmManager
    {
        bool Listening { get; set; }
        long Port { get; set; }
        IntPtr Delegate { get; }
        void AddAlarm(IntPtr pAlarm);
        void SuppressAlarm(EnumAlarmType AlarmType, long AlarmInput, IntPtr yExpiration, string ServerGUID);
        /// <summary>
        /// This is keyed by the same type, input and server GUID as SuppressAlarm but takes no
        /// expiration.
        /// </summary>
        void UnsuppressAlarm(EnumAlarmType AlarmType, long AlarmInput, string ServerGUID);
        bool IsAlarmSuppressed(string MetaData);
        bool ShuttingDown { get; set; }
        IntPtr Query(string Filter);
        void SetPersistenceType(EnumAlarmPersistenceType PersistenceType, string LogDataSource);
        void GetSuppressedAlarms(IntPtr pSuppressionCollection);
        void ClearSuppressedAlarms();
        IntPtr ServerGUID { get; set; }
        void SaveLog();
        void SaveSuppressionMetaData();
        void FetchThumbnail(IntPtr pAlarm, long SearchPort, long PlaybackPort, string DialupName);
        bool IsFetchingThumbnail(IntPtr pAlarm);
        long ConvertBMP2JPEGFile(string strBMPFile, string strJPGFile);
        void MigrateServerGUID(string strOldGUID, string strNewGUID);
        long LogLength { get; set; }
        void AddPullModeDVRServer(bool EncryptData);
        void RemovePullModeDVRServer();
        void QueryFromDVR(string rvGUID, string vrIP, long vrPort, IntPtr Criteria, long axRecord, IntPtr pAlarmCollection, bool EncryptData);
    }

    /// <summary>
    /// IAlarm declares similar SortColumn, Acknowledged and Key members but does not inherit this
    /// interface, and there SortColumn is int and Key is string.
    /// </summary>
    public interface IGridItem
    {
        long SortColumn { get; set; }
        bool Acknowledged { get; set; }
        IntPtr Key { get; }
    }

}

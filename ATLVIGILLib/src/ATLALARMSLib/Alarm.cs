/*
 * Wraps one native alarm object. The constructor has the base class create it through AlarmPInvoke
 * and keep the matching delete function, and the forwarding properties read and write its fields
 * through the stored handle. No value is cached in managed memory, so each get of a forwarding
 * property is a fresh native call and each set changes the native object at once. After Dispose
 * the base class holds a zero handle, and later calls pass that zero handle to the native
 * functions.
 */
using System;
using Vigil.PInvoke;

namespace ATLALARMSLib
{
    public class Alarm : AbstractNativeObjectWrapper, IAlarm
    {
        /// <summary>
        /// CAlarm__new runs right away, so the native alarm exists as soon as the wrapper does. The
        /// wrapper owns it, and CAlarm__delete releases it on Dispose or finalization.
        /// </summary>
        public Alarm() : base(AlarmPInvoke.CAlarm__new,AlarmPInvoke.CAlarm__delete)
        {
        }

        public string AlarmGUID { get => throw new System.NotImplementedException(); set => throw new System.NotImplementedException(); }
        /// <summary>
        /// The string crosses to and from the native side unchanged; no parsing or splitting of the
        /// camera list happens in managed code.
        /// </summary>
        public string CameraNumbers { get => AlarmPInvoke.CAlarm__get_CameraNumbers(this.m_oNativeHandle); set => AlarmPInvoke.CAlarm__put_CameraNumbers(this.m_oNativeHandle,value); }
        public bool IsMetaData { get => throw new System.NotImplementedException(); set => throw new System.NotImplementedException(); }
        /// <summary>
        /// The enum travels as its int value. A C# enum cast does not validate, so a native value
        /// with no matching EnumAlarmType member still comes back as that number cast to the enum.
        /// </summary>
        public EnumAlarmType AlarmType { get => (EnumAlarmType)AlarmPInvoke.CAlarm__get_AlarmType(this.m_oNativeHandle); set => AlarmPInvoke.CAlarm__put_AlarmType(this.m_oNativeHandle,((int)value)); }
        public string ServerGUID { get => throw new System.NotImplementedException(); set => throw new System.NotImplementedException(); }
        public int AlarmInput { get => AlarmPInvoke.CAlarm__get_AlarmInput(this.m_oNativeHandle); set => AlarmPInvoke.CAlarm__put_AlarmInput(this.m_oNativeHandle,value); }
        /// <summary>
        /// StartTime and EndTime cross as raw 64-bit values. No unit conversion is done here, and
        /// nothing here checks that EndTime is not before StartTime.
        /// </summary>
        public long StartTime { get => AlarmPInvoke.CAlarm__get_StartTime(this.m_oNativeHandle); set => AlarmPInvoke.CAlarm__put_StartTime(this.m_oNativeHandle,value); }
        public long EndTime { get => AlarmPInvoke.CAlarm__get_EndTime(this.m_oNativeHandle); set => AlarmPInvoke.CAlarm__put_EndTime(this.m_oNativeHandle,value); }
        public bool Acknowledged { get => AlarmPInvoke.CAlarm__get_Acknowledged(this.m_oNativeHandle); set => AlarmPInvoke.CAlarm__put_Acknowledged(this.m_oNativeHandle,value); }
        public string SiteName { get => throw new System.NotImplementedException(); set => throw new System.NotImplementedException(); }
        public string ServerName { get => throw new System.NotImplementedException(); set => throw new System.NotImplementedException(); }
        public string ServerIP { get => throw new System.NotImplementedException(); set => throw new System.NotImplementedException(); }
        public string CustomText { get => throw new System.NotImplementedException(); }
        public nint CustomBinary { get => throw new System.NotImplementedException(); }
        public int BinaryLength { get => throw new System.NotImplementedException(); }
        public EnumCustomAlarmDataType CustomDataType { get => throw new System.NotImplementedException(); }
        public nint Delegate { get => throw new System.NotImplementedException(); }
        public string AlarmTypeString { get => throw new System.NotImplementedException(); }
        public string AlarmInputString { get => throw new System.NotImplementedException(); }
        public string MetaData { get => throw new System.NotImplementedException(); set => throw new System.NotImplementedException(); }
        public int SortColumn { get => throw new System.NotImplementedException(); set => throw new System.NotImplementedException(); }
        /// <summary>
        /// Key has no setter, so its value comes only from the native object.
        /// </summary>
        public string Key { get => AlarmPInvoke.CAlarm__get_Key(this.m_oNativeHandle); }
        public string GridString { get => throw new System.NotImplementedException(); }
        public string ServerString { get => throw new System.NotImplementedException(); }
        /// <summary>
        /// VARuleID is read-only too; it can change only through the native side.
        /// </summary>
        public int VARuleID { get => AlarmPInvoke.CAlarm__get_VARuleID(this.m_oNativeHandle); }
        public long NewStartTime { get => throw new System.NotImplementedException(); set => throw new System.NotImplementedException(); }
        public long NewEndTime { get => throw new System.NotImplementedException(); set => throw new System.NotImplementedException(); }
        public string AlarmDescription { get => throw new System.NotImplementedException(); }
        public bool HasTimeZoneInfo { get => throw new System.NotImplementedException(); }
        public double StandardTimeZone { get => throw new System.NotImplementedException(); }
        public bool DayLightSavings { get => throw new System.NotImplementedException(); }
        public int Priority { get => throw new System.NotImplementedException(); set => throw new System.NotImplementedException(); }
        public string Notes { get => throw new System.NotImplementedException(); set => throw new System.NotImplementedException(); }
        
        public Alarm Clone()
        {
            throw new System.NotImplementedException();
        }
        
        public void FromRS(nint rs)
        {
            throw new System.NotImplementedException();
        }
        
        public bool IncludesCamera(int CameraNumber)
        {
            throw new System.NotImplementedException();
        }
        
        public void SetCustomBinary(nint pNewVal)
        {
            throw new System.NotImplementedException();
        }
        
        public void SetCustomText(string pNewVal)
        {
            throw new System.NotImplementedException();
        }
    }
}

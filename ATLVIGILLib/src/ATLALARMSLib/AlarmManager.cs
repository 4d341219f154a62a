/*
 * Wraps a native alarm manager whose lifetime the base class controls. It also exposes a callback
 * field whose handlers receive an Alarm wrapper. Both constructors leave the wrapper owning a
 * native manager: the parameterless one creates a new one, and the pointer one adopts an existing
 * manager or creates one when given zero.
 */
using System;
using Vigil.PInvoke;

namespace ATLALARMSLib
{
    public class AlarmManager : AbstractNativeObjectWrapper, IAlarmManager
    {
        /// <summary>
        /// CAlarmManager__new runs immediately. CAlarmManager__delete is kept for Dispose or the
        /// finalizer.
        /// </summary>
        public AlarmManager() : base(AlarmManagerPInvoke.CAlarmManager__new,AlarmManagerPInvoke.CAlarmManager__delete)
        {
        }
        
        /// <summary>
        /// Given ptr 0, a new native manager is created. Given any other value, that pointer is
        /// adopted and CAlarmManager__delete runs on it at Dispose, so the caller must not free it
        /// separately or hand it to a second wrapper.
        /// </summary>
        public AlarmManager(nint ptr) : base(ptr,AlarmManagerPInvoke.CAlarmManager__new,AlarmManagerPInvoke.CAlarmManager__delete)
        {
        }
        
        
        /// <summary>
        /// Handlers receive an Alarm wrapper, which owns its native alarm through the base class
        /// and releases it when disposed or finalized.
        /// </summary>
        public delegate void AlarmGeneratedDelegate(Alarm oAlarm);
        
        /// <summary>
        /// This is a public field rather than an event, so any holder of the manager can replace or
        /// clear every handler by plain assignment. It is null until something is assigned, so code
        /// that invokes it must check for null first.
        /// </summary>
        public AlarmGeneratedDelegate AlarmGenerated;

        public bool Listening { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public long Port { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public nint Delegate { get => throw new NotImplementedException(); }
        public bool ShuttingDown { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public nint ServerGUID { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public long LogLength { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public void AddAlarm(nint pAlarm)
        {
            throw new NotImplementedException();
        }

        public void AddPullModeDVRServer(bool EncryptData)
        {
            throw new NotImplementedException();
        }

        public void ClearSuppressedAlarms()
        {
            throw new NotImplementedException();
        }

        public long ConvertBMP2JPEGFile(string strBMPFile, string strJPGFile)
        {
            throw new NotImplementedException();
        }

        public void FetchThumbnail(nint pAlarm, long SearchPort, long PlaybackPort, string DialupName)
        {
            throw new NotImplementedException();
        }

        public void GetSuppressedAlarms(nint pSuppressionCollection)
        {
            throw new NotImplementedException();
        }

        public bool IsAlarmSuppressed(string MetaData)
        {
            throw new NotImplementedException();
        }

        public bool IsFetchingThumbnail(nint pAlarm)
        {
            throw new NotImplementedException();
        }

        public void MigrateServerGUID(string strOldGUID, string strNewGUID)
        {
            throw new NotImplementedException();
        }

        public nint Query(string Filter)
        {
            throw new NotImplementedException();
        }

        public void QueryFromDVR(string rvGUID, string vrIP, long vrPort, nint Criteria, long axRecord, nint pAlarmCollection, bool EncryptData)
        {
            throw new NotImplementedException();
        }

        public void RemovePullModeDVRServer()
        {
            throw new NotImplementedException();
        }

        public void SaveLog()
        {
            throw new NotImplementedException();
        }

        public void SaveSuppressionMetaData()
        {
            throw new NotImplementedException();
        }

        public void SetPersistenceType(EnumAlarmPersistenceType PersistenceType, string LogDataSource)
        {
            throw new NotImplementedException();
        }

        public void SuppressAlarm(EnumAlarmType AlarmType, long AlarmInput, nint yExpiration, string ServerGUID)
        {
            throw new NotImplementedException();
        }

        public void UnsuppressAlarm(EnumAlarmType AlarmType, long AlarmInput, string ServerGUID)
        {
            throw new NotImplementedException();
        }
    }
}

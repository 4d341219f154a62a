/*
 * Declares registry selectors and the contracts for audit, parsing, request building, cryptography
 * and database maintenance components; nothing here has a body. The registry enums hold the raw
 * Win32 numbers, so a cast gives the value native code expects. The interfaces only fix
 * signatures, including default parameter values, and leave how results are produced to
 * implementers.
 */
using System;

namespace Vigil.PInvoke
{
    /// <summary>
    /// Same numbers as Microsoft.Win32.RegistryView and the Win32 KEY_WOW64_64KEY (0x100) and
    /// KEY_WOW64_32KEY (0x200) access flags; Default, 0, adds neither.
    /// </summary>
    public enum RegistryView
    {
        Default = 0,
        Registry64 = 256,
        Registry32 = 512
    }

    /// <summary>
    /// Win32 HKEY values; (int)hive goes to the native registry store as is.
    /// </summary>
    public enum RegistryHive
    {
        /// <summary>
        /// 0x80000001 exceeds int.MaxValue, so unchecked is needed to store it; the member's int
        /// value is negative, -2147483647.
        /// </summary>
        CurrentUser = unchecked((int)0x80000001),
        LocalMachine = unchecked((int)0x80000002),
        Users = unchecked((int)0x80000003),
        /// <summary>
        /// Both aliases equal LocalMachine, 0x80000002, so any of the three names selects the same
        /// hive.
        /// </summary>
        HKEY_LOCAL_MACHINE = LocalMachine,
        LOCAL_MACHINE = LocalMachine
    }
}


namespace Vigil.PInvoke.Interfaces
{
    public interface IExportAudit
    {
        /// <summary>
        /// Takes varrMediaTypes as plain object, so this signature does not fix the element type of
        /// the media-type array; StatusString is a separate read-only property.
        /// </summary>
        string CreateExportAudit(
                bool bExportSuccess,
                string bstrStartDT,
                string bstrEndDT,
                string bstrAuditDir,
                string bstrCameraName,
                string bstrDvrName,
                string bstrExportDesc,
                string bstrGenField1,
                string bstrGenField2,
                string bstrGenField3,
                string bstrGenField4,
                string bstrLogon,
                string bstrOperatorName,
                int nCamNumber,
                object varrMediaTypes,
                string[] varrFilenames,
                String bstrRemoteHost,
                String bstrCaseNumber);
        bool VerifyAuditFileIntegrity(
                string bstrAuditFile,
                string bstrHashFile);
        string StatusString { get; }
    };

    public interface IMAC
    {
        string GetMacAddress();
    }

    public interface IParser
    {
        string Data { get; set; }
        void MoveFirst();
        void MoveNext();
        bool IsEOF();
        string Field(
                string bstrFieldName,
                string bstrDefaultValue);
        void DataChunk(string newVal);
        void DataEnd();
        void MovePrevious();
        int CurrentRecord { get; set; }
        int RecordCount { get; }
        int Length { get; }
        void MoveLast();
        void DataReopen();
        /// <summary>
        /// Defaults on interface members bind at the call site: calls through IParser get false,
        /// false and -1 whatever an implementation declares.
        /// </summary>
        bool ReadFromFile(
                string bstrFileName,
                bool bUnicode = false,
                bool bPumpMessages = false,
                int ContinueRunning = -1);
        void SetField(
                string bstrFieldName,
                string bstrValue);
        /// <summary>
        /// A two-argument call passes bStartFromBeginning = true and bPartialMatch = false.
        /// </summary>
        bool FindRecord(
                string bstrFieldName,
                string bstrSearchString,
                bool bStartFromBeginning = true,
                bool bPartialMatch = false);
        void Excise(
                int nFirstRecord,
                int nLastRecord);
        bool WasEncrypted();
        /// <summary>
        /// A HandleRef pairs a native handle with a managed object that is kept alive for the
        /// duration of the call it is passed to.
        /// </summary>
        System.Runtime.InteropServices.HandleRef NativeParser { get; set; }
        ATLPARSERLib.Parser GetEmbeddedCmdParserObj(string cmdName);
        bool FieldNameExists(string bstrFieldName);
    };

    public interface IRequest
    {
        string CommandString(ATLREQUESTLib.eCommand eData);
        /// <summary>
        /// Pairs with CommandString: that one maps an eCommand to a string, this one a string to an
        /// eCommand.
        /// </summary>
        ATLREQUESTLib.eCommand CommandEnum(
                string bstrCommand);
        ATLREQUESTLib.eCommand ServerCommand { get; set; }
        string Data();
        void AddParam(
                string bstrKey,
                string bstrValue);
        byte[] CompressedDataEx(
                int nCompressionLevel);
        void AddParamFromFile(
                string bstrKey,
                string bstrFileName,
                bool bBase64Encode);
        void AddEmbeddedRequestData(
                ATLREQUESTLib.eCommand eCmd,
                string requestEntireDataString);
        string EmbeddedCmdFieldNameTempate { get; }

        void InitRowDataHashTable(int size);
        bool EncryptData { get; set; }

    };

    public interface IUserAudit
    {
       /// <summary>
       /// The two detail arguments default to empty strings, so a three-argument call passes ""
       /// rather than null.
       /// </summary>
       void UserEvent(
                String bstrGuid,
                String bstrUser,
                String bstrEvent,
                String bstrDetailsInfo = "",
                String bstrDetailsInfoType = "");
    };

    public interface IVigilCrypto
    {
        /// <summary>
        /// Each method takes and returns strings, so encrypted output must travel in a text form.
        /// </summary>
        string EncryptUsingPassword(
                string strPassword,
                string strPlaintextData);
        string DecryptUsingPassword(
                string strPassword,
                string strEncryptedData);
        string HashPasswd(
                string strPassword);
        void MigrateEncryptedRegValue(
            string strKey,
            string strValue);
    };
}

namespace ATLVIGILMAINTENANCELib
{
    public interface IDBRebuilder
    {
        /// <summary>
        /// phStopEvent is a long, 64-bit on every platform; PurgePOS and PurgeVA take it first,
        /// PurgeDB last.
        /// </summary>
        long PurgeDB(
                string strDataPath,
                bool Audio,
                bool Async,
                long phStopEvent);
        bool Rebuild(
                string strFile,
                bool Backup,
                bool Audio);
        void CompactDB();
        void PurgeDBbyDriveDateRange(
                string strDataPath,
                string strDateFrom,
                string strDateTo,
                bool Audio);
        long PurgePOS(
                long phStopEvent,
                string strDateFrom,
                string strDateTo);
        void CancelCurrentPurgeCmd();
        long PurgeVA(
                long phStopEvent,
                string strDateFrom,
                string strDateTo);
        void SetCutoffTime();
    };
}

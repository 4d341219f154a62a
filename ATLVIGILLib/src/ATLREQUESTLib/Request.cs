/*
 * Builds a request through a native object. Commands map between enum and string, parameters are
 * added as key-value pairs, and the result is read as text or as compressed bytes. File contents
 * and whole nested requests are turned into parameter values here before AddParam. Nested requests
 * go under a field name that Parser.GetEmbeddedCmdParserObj reads back.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using ATLREQUESTLib;
using Vigil.PInvoke;
using Vigil.PInvoke.Common;
using Vigil.PInvoke.Helpers;
using Vigil.PInvoke.Interfaces;

namespace ATLREQUESTLib
{
    public class Request : AbstractNativeObjectWrapper, IRequest
    {
        /// <summary>
        /// These are the column and row separators; text added from a file has them stripped.
        /// </summary>
        const char ROW_DELIM = (char)0x05;
        const char COL_DELIM = (char)0x04;

        public Request()
            : base(RequestPInvoke.CRequest_new, RequestPInvoke.CRequest_delete)
        {
        }

        public string CommandString(eCommand commandEnum) => RequestPInvoke.CRequest_CommandString(m_oNativeHandle, (int)commandEnum) ?? "";
        public eCommand CommandEnum(string commandString) => (eCommand)RequestPInvoke.CRequest_CommandEnum(m_oNativeHandle, commandString);

        public eCommand ServerCommand
        {
            get => (eCommand)RequestPInvoke.CRequest_get_ServerCommand(m_oNativeHandle);
            set => RequestPInvoke.CRequest_put_ServerCommand(m_oNativeHandle, (int)value);
        }

        public string EmbeddedCmdFieldNameTempate => "CompositeEmbeddedCmdName[%s]";

        public bool EncryptData
        {
            get => RequestPInvoke.CRequest_get_EncryptData(m_oNativeHandle);
            set => RequestPInvoke.CRequest_put_EncryptData(m_oNativeHandle, value);
        }

        public string Data() => RequestPInvoke.CRequest_Data(m_oNativeHandle) ?? "";

        public void AddParam(string key, string value)
        {
            RequestPInvoke.CRequest_AddParam(m_oNativeHandle, key, value);
        }

        public byte[] CompressedDataEx(int nCompressionLevel)
		{
			int length = 0;
			// The native call returns a buffer it allocated and writes that buffer's byte count
			// into length.
			IntPtr arrRawBytes = RequestPInvoke.CRequest_CompressedDataEx(m_oNativeHandle, ref length, nCompressionLevel);

			byte[] data = new byte[length];
			Marshal.Copy(arrRawBytes, data, 0, data.Length);

            // The buffer is released only after Marshal.Copy has made the managed copy, since the
            // pointer must not be read once it is freed.
            RequestPInvoke.CRequest_ReleaseMemory(m_oNativeHandle, arrRawBytes);
			return data;
		}

        public void AddParamFromFile(string bstrKey, string bstrFileName, bool bBase64Encode)
        {
            byte[] foo = System.IO.File.ReadAllBytes(bstrFileName);
            string bar = "";
            if (bBase64Encode)
            {
                bar = Convert.ToBase64String(foo);
            }
            else
            {
                // Plain text has 0x04 and 0x05 replaced by spaces, so it cannot add extra columns
                // or rows. Base64 output needs no such step because its alphabet contains neither
                // character.
                bar = System.Text.Encoding.ASCII.GetString(foo);
                bar = bar.Replace(COL_DELIM, ' ');
                bar = bar.Replace(ROW_DELIM, ' ');
            }
            AddParam(bstrKey, bar);
        }

        public void AddEmbeddedRequestData(eCommand eCmd, string requestEntireDataString)
        {
			string cmdStr = CommandString(eCmd);
            // For example, a command string "X" gives the field name CompositeEmbeddedCmdName[X].
            string fieldname = EmbeddedCmdFieldNameTempate.Replace("%s", cmdStr);
            string embeddedRd = RequestCompositeEncoder.EncodeRawData(requestEntireDataString);

			AddParam(fieldname, embeddedRd);
		}

        public void InitRowDataHashTable(int size)
        {
            RequestPInvoke.CRequest_InitRowDataHashTable(m_oNativeHandle, size);
        }
    }
}

/*
 * Wraps a native record parser. Text is loaded either at once through Data or in pieces through
 * DataReopen, DataChunk and DataEnd. A record cursor is then moved with the Move methods, and
 * fields of the current record are read or changed by name. GetEmbeddedCmdParserObj pairs with
 * Request.AddEmbeddedRequestData: it decodes a nested request stored in a field into a Parser of
 * its own.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using ATLPARSERLib;
using Vigil.PInvoke;
using Vigil.PInvoke.Common;
using Vigil.PInvoke.Helpers;
using Vigil.PInvoke.Interfaces;

namespace ATLPARSERLib
{
    public class Parser : AbstractNativeObjectWrapper, IParser
    {
        /// <summary>
        /// Each read through this accessor calls the native name lookup for the given index, trims
        /// the result and turns null into an empty string.
        /// </summary>
        public PropertyAccessor<int, string> FieldName;

        #region CONSTRUCTORS
        public Parser()
            : base(ParserPInvoke.CParser_new, ParserPInvoke.CParser_delete)
        {
            FieldName = new PropertyAccessor<int, string>(this,
                (handle, index) => ParserPInvoke.CParser_GetFieldName(handle, index)?.Trim() ?? "");
        }
        #endregion

        #region PROPERTIES
        // Data Owner:  Client creates and owns data
        public string Data 
        { 
            get => ParserPInvoke.CParser_GetData(m_oNativeHandle); 
            set => ParserPInvoke.CParser_SetData(m_oNativeHandle, value); 
        } // ReadWrite
        #endregion

        #region METHODSS
        public void MoveFirst() => ParserPInvoke.CParser_MoveFirst(m_oNativeHandle);
        public void MoveNext() => ParserPInvoke.CParser_MoveNext(m_oNativeHandle);
        public bool IsEOF() => ParserPInvoke.CParser_IsEOF(m_oNativeHandle);
        public string Field(string lpszFieldName, string defaultValue = "")
        {
			// When the native lookup returns null, defaultValue is returned instead. Any non-null
			// value, empty included, passes through.
			string fieldvalue = ParserPInvoke.CParser_GetFieldByFieldName(m_oNativeHandle, lpszFieldName) ?? defaultValue;
			return fieldvalue;
		}
        public void DataChunk(string newVal) => ParserPInvoke.CParser_AppendData(m_oNativeHandle, newVal);
        public void DataEnd() => ParserPInvoke.CParser_EndData(m_oNativeHandle);
        public void MovePrevious() => ParserPInvoke.CParser_MovePrevious(m_oNativeHandle);
        public int CurrentRecord 
        { 
            get => ParserPInvoke.CParser_GetCurrentRecord(m_oNativeHandle); 
            set => ParserPInvoke.CParser_SetCurrentRecord(m_oNativeHandle, value); 
        } // ReadWrite

        public int RecordCount => ParserPInvoke.CParser_GetRecordCount(m_oNativeHandle); // ReadOnly
        public int Length => ParserPInvoke.CParser_GetLength(m_oNativeHandle);
        public void MoveLast() => ParserPInvoke.CParser_MoveLast(m_oNativeHandle);
        public void DataReopen() => ParserPInvoke.CParser_ReopenData(m_oNativeHandle);

        /// <summary>
        /// Reads the whole file into memory and loads it as one chunk. bUnicode selects UTF-8
        /// decoding; otherwise ASCII is used, which turns any byte above 0x7F into '?'. Any
        /// exception, from the file read or from the native calls, is caught and reported as false.
        /// </summary>
        public bool ReadFromFile(string bstrFileName, bool bUnicode = false, bool bPumpMessages = false, int ContinueRunning = -1)
        {
            try
            {
                byte[] foo = System.IO.File.ReadAllBytes(bstrFileName);
                string bar = "";
                if (bUnicode)
                {
                    bar = System.Text.Encoding.UTF8.GetString(foo);
                }
                else
                {
                    bar = System.Text.Encoding.ASCII.GetString(foo);
                }
                // Uses the chunked loading sequence with a single chunk that holds the entire
                // file.
                DataReopen();
                DataChunk(bar);
                DataEnd();
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        // Sets the field of a currently selected record with fieldname to
        // a new value.  The new value cannot be longer than the existing
        // value in length.
        public void SetField(string bstrFieldName, string bstrValue)
        {
            ParserPInvoke.CParser_SetField(m_oNativeHandle, bstrFieldName, bstrValue);
        }

        // Finds the record for  a given string being searched for in fieldname,
        // will start from the first record if bStartFromBeginning is true,
        // bPartialMatch is false by default, which means whole word match.  Pass
        // true for partial match
        public bool FindRecord(string bstrFieldName, string bstrSearchString, bool bStartFromBeginning = true, bool bPartialMatch = false)
        {
            return ParserPInvoke.CParser_FindRecord(m_oNativeHandle, bstrFieldName, bstrSearchString, bStartFromBeginning, bPartialMatch);
        }

        // Deletes a section of the data string
        public void Excise(int nFirstRecord, int nLastRecord)
        {
            ParserPInvoke.CParser_Excise(m_oNativeHandle, nFirstRecord, nLastRecord);
        }
		#endregion

		#region PROPERTIES
		/// <summary>
		/// Exposes the raw handle that every member forwards to. Assigning it makes this wrapper
		/// act on a different native parser from then on.
		/// </summary>
		public HandleRef NativeParser
		{
			get => m_oNativeHandle;
			set => m_oNativeHandle = value;
		}
		#endregion

		#region METHODS
		public Parser GetEmbeddedCmdParserObj(string cmdName)
        {
            // Builds the same name as Request.EmbeddedCmdFieldNameTempate after its %s is
            // replaced. For example, cmdName "X" gives CompositeEmbeddedCmdName[X].
            string fieldname = "CompositeEmbeddedCmdName[" + cmdName + "]";
            string embeddedEncodedRaw = Field(fieldname);
            // Field defaults to "", so a missing field and an empty one both end here with null.
            if (string.IsNullOrEmpty(embeddedEncodedRaw))
                return null;

            string embeddedDecodedRaw = RequestCompositeEncoder.DecodeRawData(embeddedEncodedRaw) ?? "";
            // Each call creates a new native parser that the caller then owns. It is filled by
            // assigning Data and then calling DataEnd.
            Parser subParser = new Parser();
            subParser.Data = embeddedDecodedRaw;
            subParser.DataEnd();
            return subParser;
        }

        public bool FieldNameExists(string bstrFieldName)
		{
			// Passing null as the default makes a missing field come back as null. An empty value
			// is treated as absent too.
			string value = Field(bstrFieldName, null);
			return !string.IsNullOrEmpty(value);
        }

        #endregion

        public bool WasEncrypted() => ParserPInvoke.CParser_WasEncrypted(m_oNativeHandle);
    }
}

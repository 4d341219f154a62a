/*
 * Wraps a native event log; LogItem passes the message, category and event ID straight to the
 * native object.
 */
using Vigil.PInvoke;
using Vigil.PInvoke.Common;
using Variant = Vigil.PInvoke.Common.Variant;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace ATLVIGILLib {
    public class EventLog : AbstractNativeObjectWrapper, IEventLog {
        /// <summary>
        /// The message goes as a string, and the category and event ID are ints that the wrapper
        /// does not check.
        /// </summary>
        public void LogItem(string bstrMessage, int nCategory, int nEventID) {
            EventLogPInvoke.CEventLog__LogItem(
                m_oNativeHandle,
                bstrMessage,
                nCategory,
                nEventID
            );
        }

        public EventLog()
            : base(
                EventLogPInvoke.CEventLog__new,
                EventLogPInvoke.CEventLog__delete
            ) { }
    }
}

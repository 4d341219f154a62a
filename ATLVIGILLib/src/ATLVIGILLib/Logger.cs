/*
 * Wraps a native logger whose LogItem takes the item text and an ip string and passes both through
 * unchanged.
 */
using Vigil.PInvoke;
using Vigil.PInvoke.Common;
using Variant = Vigil.PInvoke.Common.Variant;
using System.Runtime.InteropServices;

namespace ATLVIGILLib {
    public class Logger : AbstractNativeObjectWrapper, ILogger {
        public void LogItem(string item, string ip) {
            LoggerPInvoke.CLogger__LogItem(
                m_oNativeHandle,
                item,
                ip
            );
        }
        public Logger()
            : base(
                LoggerPInvoke.CLogger__new,
                LoggerPInvoke.CLogger__delete
            ) { }
    }
}

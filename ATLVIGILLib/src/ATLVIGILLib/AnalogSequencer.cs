/*
 * Does nothing: every member is an empty stub, StatusWnd always reads 0, and writes to it are
 * ignored.
 */
using Vigil.PInvoke;
using Vigil.PInvoke.Common;
using Variant = Vigil.PInvoke.Common.Variant;
using System.Runtime.InteropServices;

namespace ATLVIGILLib {
    public class AnalogSequencer : IAnalogSequencer {
        public int StatusWnd { get => 0; set { } }
        public void StartSequence(int Monitor, int Wnd) { }
        public void StopSequence(int Monitor) { }
    }
}

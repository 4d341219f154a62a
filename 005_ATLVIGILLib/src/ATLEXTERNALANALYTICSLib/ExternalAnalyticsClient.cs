using Vigil.PInvoke;
using Vigil.PInvoke.Common;
using Variant = Vigil.PInvoke.Common.Variant;

namespace ATLEXTERNALANALYTICSLib {
    /// <summary>
    /// Implements the interface with no members of its own and makes no native calls.
    /// </summary>
    public class ExternalAnalyticsClient : IExternalAnalyticsClient {
    }
}

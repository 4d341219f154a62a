/*
 * Returns the rules held by VASettings for one camera. The zero-based Channel field is
 * range-checked against the server's camera count, settings are loaded for the matching one-based
 * camera, and each rule becomes a numbered group of type, name and enabled flag.
 */
using ATLPARSERLib;
using System.Net.Sockets;
using ZentaDex.Core.Analytics;
using Vigil.Utils;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    class GetVASettingsRequestHandler : RequestHandler
    {
        public GetVASettingsRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext)
            : base(request, socket, serverContext) { }

        public override void BuildResponse()
        {
            // A missing or non-numeric Channel becomes -1, which fails the range check and yields
            // Result=False.
            int channel = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), -1);
            if (channel >= 0 && channel < ServerContext.CameraCount)
            {
                VASettings settings = new VASettings();
                // Camera numbers are one-based here, so Channel 0 loads camera 1.
                settings.Camera = channel + 1;
                settings.LoadSettings();
                int ruleCounter = 0;
                foreach (VARule rule in settings.Rules.Values)
                {
                    // Keys are numbered from zero in the enumeration order of Rules.Values, e.g.
                    // Rule0Type, Rule0Name, Rule0Enabled, then Rule1Type.
                    Response.AddParam("Rule" + ruleCounter.ToString() + "Type", rule.RuleType.ToString());
                    Response.AddParam("Rule" + ruleCounter.ToString() + "Name", rule.Name);
                    Response.AddParam("Rule" + ruleCounter.ToString() + "Enabled", rule.Enabled.ToString());
                    ruleCounter++;
                }
            }
            else
            {
                Response.AddParam("Result", "False");
            }
        }
    }
}

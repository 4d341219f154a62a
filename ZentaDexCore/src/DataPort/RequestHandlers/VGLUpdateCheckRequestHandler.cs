/*
 * Answers a VGL update check. When both VGLFileID and VGLVersion are non-empty, the file ID is
 * converted to a product id (0 if it is invalid), and VGLCheckVersion's enum result is sent as an
 * integer. Otherwise the integer of VGLVersionCheckCorrupted is sent. Result is always OK, so the
 * outcome is carried only in VGLUpdateCheckResult.
 */
using ATLPARSERLib;
using System.Net.Sockets;
using ZentaDex.Core.Utils;
using ZentaDex.Core.Logging;
using Serilog;
using static ZentaDex.Core.Utils.VigilFileUtil;
using ATLVIGILCONFLib;
using Vigil.Utils;
using static ZentaDex.Common.VCMConst;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    class VGLUpdateCheckRequestHandler : RequestHandler
    {
        public VGLUpdateCheckRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext)
        { }

        /// <inheritdoc/>
        public override void BuildResponse()
        {
            if (Request.Field("VGLFileID", "").Length > 0 &&
                Request.Field("VGLVersion", "").Length > 0)
            {
                EnumVGLProductID productId = (EnumVGLProductID)NoneExceptionConvert.ToInt32WithDefault(Request.Field("VGLFileID", ""), 0);
                // VGLFileName is not checked and may be empty when it is passed to the version
                // check.
                string filename = Request.Field("VGLFileName", "");
                string version = Request.Field("VGLVersion", "");

                Response.AddParam("VGLUpdateCheckResult", ((int)VGLCheckVersion(productId, filename, version, ServerContext)).ToString());
            }
            else
                Response.AddParam("VGLUpdateCheckResult", ((int)EnumVGLCheckVersion.VGLVersionCheckCorrupted).ToString());

            Response.AddParam("Result", "OK");
        }
    }
}

using ATLREQUESTLib;
using System;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using ZentaDex.Core.Utils;
using Serilog;
using Request = ATLREQUESTLib.Request;
using ATLPARSERLib;

namespace ZentaDex.Core.VigilServices
{

    /// <summary>
    /// Sends a request to the integrity service over a local named pipe and reads one reply.
    /// </summary>
    static class IntegrityCommunicator
    {
        const string INTEGRITY_PIPE_NAME = "Vigil to Integrity Service Named Pipe";

        /*
         * Send a command to the Vigil Integrity Service.  Returns true if a response from the service was received.
         */
        public static bool SendIntegrityCommand(Request req, out Parser response)
        {
            response = null;
            // Asks the service to reply, since the call reads a response below.
            req.AddParam("WaitForResponse", "True");

            try
            {
                using (var pipe = new NamedPipeClientStream(INTEGRITY_PIPE_NAME))
                {
                    // Waits 5000 ms for the pipe. A timeout is caught below, and the method
                    // returns false.
                    pipe.Connect(5000);

                    // The frame is a ten-digit, zero-padded length in double brackets, then the
                    // data. For example, 42 bytes of data start with "[[0000000042]]".
                    var buff = $"[[{Encoding.Default.GetByteCount(req.Data()):0000000000}]]{req.Data()}";

                    var buff2 = Encoding.Default.GetBytes(buff);
                    pipe.Write(buff2, 0, buff2.Length);

                    response = NetworkUtil.ReceiveParser(pipe);

                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
            }
            return false;
        }

    }
}

/*
 * Reports each audio channel's settings and live state to a client that passes user validation.
 * Once the server is initialized and User.GetUser returns a user for the given name and password,
 * it sends the channel count. Then, for each channel numbered from 1, it sends five parameters
 * keyed by that number, followed by Result OK.
 */
using System.Net.Sockets;
using ATLPARSERLib;
using ATLVIGILLib;
using ZentaDex.Core.Users;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    /// <summary>
    /// Lists the audio channels with their name, source description and state, for a known user.
    /// Audio channels are numbered from 1.
    /// </summary>
    class AudioChannelInfoRequestHandler : RequestHandler
    {
        /// <summary>
        /// When set, this is passed to User.GetUser as ignoreValidation.
        /// </summary>
        public bool IgnoreUserValidation { get; set; }
        public AudioChannelInfoRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }

        public override void BuildResponse()
        {
            if (!ServerContext.Initialized) return;

            // hashed: false means the password is passed as the client sent it.
            User u = User.GetUser(Request.Field("UserName", ""), Request.Field("Password", ""), hashed: false, ignoreValidation: IgnoreUserValidation);
            // An unknown user gets an answer with no Result parameter.
            if (u == null)
                return;

            int count = ServerContext.Master.AudioChannelCount;
            Response.AddParam("AudioChannelCount", count.ToString());
            // A count of 2 gives parameters from AudioChannel1Name through
            // AudioChannel2RecordMode. A count of 0 sends only the count and Result.
            for (int i = 1; i <= count; i++)
            {
                tagAudioSettings audioSettings = ServerContext.AudioRecorder.get_AudioSettings(i);
                Response.AddParam("AudioChannel" + i + "Name", audioSettings.bstrChannelName);
                Response.AddParam("AudioChannel" + i + "Description", ServerContext.AudioDescription(audioSettings));
                Response.AddParam("AudioChannel" + i + "Active", ServerContext.AudioRecorder.get_ChannelActive(i).ToString());
                Response.AddParam("AudioChannel" + i + "Recording", ServerContext.AudioRecorder.get_ChannelRecording(i).ToString());
                // The record mode is sent as its integer value.
                Response.AddParam("AudioChannel" + i + "RecordMode", ((int)ServerContext.AudioRecorder.get_ChannelRecordMode(i)).ToString());
            }
            Response.AddParam("Result", "OK");
        }
    }
}

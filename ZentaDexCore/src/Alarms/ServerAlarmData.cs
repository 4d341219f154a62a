using ATLALARMSLib;
using ATLVIGILLib;

namespace ZentaDex.Core.Alarms
{
    /// <summary>
    /// What the alarm handler keeps of one alarm (by its key): its source, the cameras it shows,
    /// and the alert settings it was raised with.
    /// </summary>
    internal class ServerAlarmData
    {
        private readonly ZentaDexContext serverContext;
        private readonly List<int> cameras = new List<int>();

        public string Key { get; private set; }
        public EnumAlarmType AlarmType { get; private set; }
        public int AlarmInput { get; private set; }
        public string GUID { get; private set; }
        /// <summary>
        /// UTC time this alarm was first seen.
        /// </summary>
        public DateTime AlarmStartTime { get; private set; }
        public bool Acked { get; set; }
        public int AutoAckTimeout { get; private set; }
        /// <summary>
        /// One-based monitor output, 0 for none.
        /// </summary>
        public int Monitor { get; private set; }
        public tagBeepOnMotion AlarmAudioType { get; private set; }
        public string AlarmAudioFile { get; private set; }
        public int AudioLengthMS { get; private set; }
        public int AutoRestartPTZCamera { get; set; }
        public DateTime StartPTZEventTime { get; set; }

        public ServerAlarmData(ZentaDexContext serverContext)
        {
            this.serverContext = serverContext;
        }

        public void Init(Alarm alarm, AlarmAlertSettings settings, string guid)
        {
            if (Key == null)
            {
                AlarmStartTime = DateTime.UtcNow;
            }
            Key = alarm.Key;
            AlarmType = alarm.AlarmType;
            AlarmInput = alarm.AlarmInput;
            GUID = guid;
            Acked |= alarm.Acknowledged;
            AutoAckTimeout = settings.nAutoAckTimeout;
            Monitor = settings.nMonitorOut;
            AlarmAudioType = (tagBeepOnMotion)settings.nAudioAlertType;
            AlarmAudioFile = settings.sAudioAlertFile ?? "";
            AudioLengthMS = WaveLengthMS(AlarmAudioFile);

            // The alarm's cameras: one-based numbers separated by commas.
            cameras.Clear();
            foreach (string number in (alarm.CameraNumbers ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                if (int.TryParse(number.Trim(), out int camera) && camera > 0)
                    cameras.Add(camera);
            }
        }

        public int CameraCount => cameras.Count;

        public int Camera(int index) => cameras[index];

        public string CameraName(int index)
        {
            string[] names = serverContext.Settings.CameraNames;
            int camera = cameras[index];
            return names != null && camera < names.Length ? names[camera] : "";
        }

        /// <summary>
        /// Length of a PCM wave file from its header; 0 when it can't be read.
        /// </summary>
        private static int WaveLengthMS(string file)
        {
            try
            {
                if (File.Exists(file))
                {
                    using var reader = new BinaryReader(File.OpenRead(file));
                    reader.BaseStream.Seek(28, SeekOrigin.Begin);
                    int byteRate = reader.ReadInt32();
                    if (byteRate > 0)
                        return (int)Math.Min(int.MaxValue, (reader.BaseStream.Length - 44) * 1000 / byteRate);
                }
            }
            catch (Exception)
            {
            }
            return 0;
        }
    }
}

/*
 * Shared constants and helpers for the settings UI: the minimum server version App checks at
 * login, two permission IDs, display-name builders for audio channels, and upkeep for digital I/O
 * device lists. UpdateDIOInputAndOutputs first resizes InputNames to NumInputs and every
 * per-output list to NumOutputs, then fills in default names, then assigns running start numbers.
 * The naming step indexes the lists up to those counts, so it relies on the resizing running
 * first.
 */
using ZentaDex.Settings.Capabilities;
using ZentaDex.Settings.Configuration.Audio;
using ZentaDex.Settings.Configuration.RelaysAlarms;

namespace ZentaDex.Settings.UI;

public static class Global
{
    public const string MINIMUM_SUPPORTED_SERVER_VERSION = "12.40.0000";

    public const int CHAT_PERMISSION_ID = 3301;
    public const int CHAT_AUTO_REPLY_PERMISSION_ID = 3300;

    /// <summary>
    /// Builds a label from the device source. IP devices whose IPAudioType has caps give the caps
    /// DisplayName and IP, and soundcard devices give Left for SubChannel 0 and Right otherwise.
    /// Other named sources use a 1-based input number, so SubChannel 1 on a source named X gives
    /// "Input2@X". An IP device without a caps entry falls through to the later checks, and
    /// anything unmatched gives "".
    /// </summary>
    public static string GetAudioRecordingChannelName(VigilAudioRecordingDevice dev, ZentaDexCaps caps)
    {
        if (dev.Source == caps.AudioSourceIP && caps.IPAudioCaps.TryGetValue(dev.IPAudioType, out VigilIPAudioCaps? audioCaps))
            return $"{audioCaps.DisplayName} @{dev.IP}";
        else if (dev.Source == caps.AudioSourceSoundcard)
            return $"{(dev.SubChannel == 0 ? "Left" : "Right")}@{dev.DeviceDesc}";
        else if (caps.AudioSourceNames.TryGetValue(dev.Source, out string? sourceName))
            return $"Input{dev.SubChannel + 1}@{sourceName}";
        return "";
    }

    /// <summary>
    /// Same as GetAudioRecordingChannelName, except that the IP source always gives "IP Audio"
    /// without looking up caps.
    /// </summary>
    public static string GetAudioChannelName(VigilAudioChannelCaps dev, ZentaDexCaps caps)
    {
        if (dev.Source == caps.AudioSourceIP)
            return "IP Audio";
        else if (dev.Source == caps.AudioSourceSoundcard)
            return $"{(dev.SubChannel == 0 ? "Left" : "Right")}@{dev.DeviceDesc}";
        else if (caps.AudioSourceNames.TryGetValue(dev.Source, out string? sourceName))
            return $"Input{dev.SubChannel + 1}@{sourceName}";
        return "";
    }

    /// <summary>
    /// Pads each list with defaults or trims it from the end until its count matches, leaving kept
    /// entries untouched. The defaults are empty names, URLs and credentials, not pulsed, dwell 2,
    /// normally open, no cameras, notify off, timeout 5 and interval 5. For example, NumOutputs 4
    /// with 6 OutputNames drops the last two.
    /// </summary>
    public static void UpdateDIOInputAndOutputs(List<VigilDIODevice> devices, ZentaDexCaps serverCaps)
    {
        foreach (var dev in devices)
        {
            while (dev.InputNames.Count < dev.NumInputs)
                dev.InputNames.Add("");
            while (dev.InputNames.Count > dev.NumInputs)
                dev.InputNames.RemoveAt(dev.InputNames.Count - 1);

            while (dev.OutputNames.Count < dev.NumOutputs)
                dev.OutputNames.Add("");
            while (dev.OutputNames.Count > dev.NumOutputs)
                dev.OutputNames.RemoveAt(dev.OutputNames.Count - 1);

            while (dev.OutputPulsed.Count < dev.NumOutputs)
                dev.OutputPulsed.Add(false);
            while (dev.OutputPulsed.Count > dev.NumOutputs)
                dev.OutputPulsed.RemoveAt(dev.OutputPulsed.Count - 1);

            while (dev.OutputDwell.Count < dev.NumOutputs)
                dev.OutputDwell.Add(2);
            while (dev.OutputDwell.Count > dev.NumOutputs)
                dev.OutputDwell.RemoveAt(dev.OutputDwell.Count - 1);

            while (dev.OutputNormalOpen.Count < dev.NumOutputs)
                dev.OutputNormalOpen.Add(true);
            while (dev.OutputNormalOpen.Count > dev.NumOutputs)
                dev.OutputNormalOpen.RemoveAt(dev.OutputNormalOpen.Count - 1);

            // Each padded entry gets its own new list, so no two outputs share a camera list.
            while (dev.OutputCameras.Count < dev.NumOutputs)
                dev.OutputCameras.Add(new List<int>());
            while (dev.OutputCameras.Count > dev.NumOutputs)
                dev.OutputCameras.RemoveAt(dev.OutputCameras.Count - 1);

            while (dev.OutputNotifyEnabled.Count < dev.NumOutputs)
                dev.OutputNotifyEnabled.Add(false);
            while (dev.OutputNotifyEnabled.Count > dev.NumOutputs)
                dev.OutputNotifyEnabled.RemoveAt(dev.OutputNotifyEnabled.Count - 1);

            while (dev.OutputNotifyURL.Count < dev.NumOutputs)
                dev.OutputNotifyURL.Add("");
            while (dev.OutputNotifyURL.Count > dev.NumOutputs)
                dev.OutputNotifyURL.RemoveAt(dev.OutputNotifyURL.Count - 1);

            while (dev.OutputNotifyRequiresAuth.Count < dev.NumOutputs)
                dev.OutputNotifyRequiresAuth.Add(false);
            while (dev.OutputNotifyRequiresAuth.Count > dev.NumOutputs)
                dev.OutputNotifyRequiresAuth.RemoveAt(dev.OutputNotifyRequiresAuth.Count - 1);

            while (dev.OutputNotifyUsername.Count < dev.NumOutputs)
                dev.OutputNotifyUsername.Add("");
            while (dev.OutputNotifyUsername.Count > dev.NumOutputs)
                dev.OutputNotifyUsername.RemoveAt(dev.OutputNotifyUsername.Count - 1);

            while (dev.OutputNotifyPassword.Count < dev.NumOutputs)
                dev.OutputNotifyPassword.Add("");
            while (dev.OutputNotifyPassword.Count > dev.NumOutputs)
                dev.OutputNotifyPassword.RemoveAt(dev.OutputNotifyPassword.Count - 1);

            while (dev.OutputNotifyTimeout.Count < dev.NumOutputs)
                dev.OutputNotifyTimeout.Add(5);
            while (dev.OutputNotifyTimeout.Count > dev.NumOutputs)
                dev.OutputNotifyTimeout.RemoveAt(dev.OutputNotifyTimeout.Count - 1);

            while (dev.OutputNotifyInterval.Count < dev.NumOutputs)
                dev.OutputNotifyInterval.Add(5);
            while (dev.OutputNotifyInterval.Count > dev.NumOutputs)
                dev.OutputNotifyInterval.RemoveAt(dev.OutputNotifyInterval.Count - 1);
        }
        // Naming must follow the resize because it indexes InputNames and OutputNames up to
        // NumInputs and NumOutputs, and numbering comes last.
        UpdateDIOInputOutputNames(devices, serverCaps);
        RenumberDIOInputsAndOutputs(devices);
    }

    /// <summary>
    /// Gives a default name, the caps DisplayName plus " - " plus a number, to each input or output
    /// that is empty or still looks like a default. Inputs and outputs keep separate counters that
    /// run across all devices. For example, two devices named D with 2 inputs each get "D - 1", "D
    /// - 2" and "D - 3", "D - 4". Devices whose DeviceType has no caps entry are skipped and do not
    /// advance the counters.
    /// </summary>
    private static void UpdateDIOInputOutputNames(List<VigilDIODevice> devices, ZentaDexCaps serverCaps)
    {
        var num = 1;
        var numOutputs = 1;
        foreach (var dev in devices)
        {
            if (serverCaps.DIODeviceCaps.TryGetValue(dev.DeviceType, out VigilDIOCaps? devCaps))
            {
                var prefix = devCaps.DisplayName + " - ";
                // num advances for every input, renamed or not, so a custom name still takes up
                // its number.
                for (int i = 1; i <= dev.NumInputs; num++, i++)
                {
                    // A name counts as default only if the text after the prefix parses as an int,
                    // so "D - 7" is renumbered but "D - Door" is kept. A default name under a
                    // different device's prefix is also kept.
                    var isDefaultName = dev.InputNames[i - 1].StartsWith(prefix) && int.TryParse(dev.InputNames[i - 1][prefix.Length..], out int _n);
                    if (!isDefaultName && !string.IsNullOrEmpty(dev.InputNames[i - 1]))
                        continue;
                    dev.InputNames[i - 1] = prefix + num;
                }
                for (int i = 1; i <= dev.NumOutputs; numOutputs++, i++)
                {
                    var isDefaultName = dev.OutputNames[i - 1].StartsWith(prefix) && int.TryParse(dev.OutputNames[i - 1][prefix.Length..], out int _n);
                    if (!isDefaultName && !string.IsNullOrEmpty(dev.OutputNames[i - 1]))
                        continue;
                    dev.OutputNames[i - 1] = prefix + numOutputs;
                }
            }
        }
    }

    /// <summary>
    /// Sets each device's first input and output number as running sums of the counts before it,
    /// counting every device, including those without caps. A device with zero inputs or outputs
    /// keeps its old start value and does not advance that counter. For example, input counts 4, 0
    /// and 2 give StartInputNum 1, unchanged and 5.
    /// </summary>
    private static void RenumberDIOInputsAndOutputs(List<VigilDIODevice> devices)
    {
        var num = 1;
        var numOutputs = 1;
        foreach (var dev in devices)
        {
            if (dev.NumInputs > 0)
            {
                dev.StartInputNum = num;
                num += dev.NumInputs;
            }
            if (dev.NumOutputs > 0)
            {
                dev.StartOutputNum = numOutputs;
                numOutputs += dev.NumOutputs;
            }
        }
    }
}

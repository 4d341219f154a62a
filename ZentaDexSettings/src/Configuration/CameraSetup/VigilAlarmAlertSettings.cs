using System.Xml.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.Configuration.CameraSetup;

/// <summary>
/// Shared alarm behaviour used by motion alarms and analytic rules: the input, the relay, a
/// schedule, display, audio and email.
/// </summary>
public class VigilAlarmAlertSettings : VigilSettingsBase<VigilAlarmAlertSettings>
{
    /// <summary>
    /// When false, the rest of this object is stored but does not trigger.
    /// </summary>
    public bool Enabled { get; set; }
    /// <summary>
    /// Contact input Required to activate
    /// </summary>
    public int RequiredInput { get; set; }
    /// <summary>
    /// Output relay to activate when alarm activated
    /// </summary>
    public int Relay { get; set; }
    /// <summary>
    /// Always clear relay to 0 after <see cref="AutoAckTimeout"/>?
    /// </summary>
    public bool Pulsed { get; set; }

    /// <summary>
    /// Use the <see cref="Schedule" /> table to restrict the times/days the alarm can activate.
    /// </summary>
    public bool UseSchedule { get; set; }

    /// <summary>
    /// List of Schedule Times for Alarms
    /// </summary>
    public List<VigilScheduleSpan> Schedule { get; set; } = new();

    /// <summary>
    /// Priority
    /// Used by Multiple camera display mode.
    /// 3 -- triggered by alarms
    /// 2 -- motion tripped on auxo
    /// 1 -- motion tripped
    /// </summary>
    public int Priority { get; set; } = 1;

    /// <summary>
    /// Channels related to this trigger
    /// </summary>
    public List<int> RelatedChannels { get; set; } = new();

    /// <summary>
    /// Show alarm on local monitor
    /// </summary>
    public bool LocalAlarm { get; set; }
    /// <summary>
    /// Specify which monitor
    /// </summary>
    public int MonitorOut { get; set; }
    /// <summary>
    /// Audio alert when alarm goes off
    /// </summary>
    public EnumAlarmAudioNotifyType AudioAlertType { get; set; }

    /// <summary>
    /// Wave file to use for Audio Alert
    /// </summary>
    public string AudioAlertFile { get; set; } = "";

    /// <summary>
    /// Timeout for wether to automatically "Ack" and reset / clear an alarm
    /// </summary>
    public int AutoAckTimeout { get; set; } = -10;

    /// <summary>
    /// Email this alarm?
    /// </summary>
    public VigilEmailSettings EmailSettings { get; set; } = new();
}

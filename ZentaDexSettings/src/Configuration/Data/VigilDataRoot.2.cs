using System.Xml.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.Configuration.Data;

/// <summary>
/// Root of the data-side settings: POS capture, retention, email and priority cameras, plus
/// retention limits for video analytics results.
/// </summary>
public class VigilDataRoot : VigilSettingsBase<VigilDataRoot>
{
    #region POS -- General

    /// <summary>
    /// Gates whether any POS connection in POSConnectionSettings is acted on from an outside
    /// source; each connection still has its own Enabled flag.
    /// </summary>
    public bool POSExternalSourceEnabled { get; set; }
    /// <summary>
    /// Keyed by an int per connection; the key is separate from
    /// VigilPOSConnectionSettings.ConnectionNumber, so the two can differ.
    /// </summary>
    public Dictionary<int , VigilPOSConnectionSettings> POSConnectionSettings { get; set; } = new();

    /// <summary>
    /// Upper bound on rows kept in the live POS scroll, 1000 by default.
    /// </summary>
    public int POSMaxLiveScroll { get; set; } = 1000;

    /// <summary>
    /// Method used to purge the POS database.
    /// </summary>
    public EnumPOSPurgeMethodType POSPurgeMethod { get; set; } = EnumPOSPurgeMethodType.MatchVideo;

    /// <summary>
    /// Maximum number of records purge method
    /// </summary>
    public int POSRecordsOfStorage { get; set; } = 5_000_000;
    /// <summary>
    /// Days of storage method
    /// </summary>
    public int POSDaysOfStorage { get; set; } = 30;

    /// <summary>
    /// Number of Tickets to maintain in the POS search history
    /// </summary>
    public int POSSearchHistoryItems { get; set; } = 10;

    /// <summary>
    /// A fresh instance is created so the email settings are never null on a new object.
    /// </summary>
    public VigilEmailSettings POSEmailSettings { get; set; } = new();

    /// <summary>
    /// The filter for POS emails
    /// </summary>
    public VigilPOSFilterSettings POSEmailFilter { get; set; } = new();

    /// <summary>
    /// How often to check for new POSs to email
    /// </summary>
    public int POSEmailFrequency { get; set; } = 5;

    /// <summary>
    /// How the priority cameras are configured
    /// </summary>
    public Dictionary<int, List<VigilPOSPriorityCamera>> PriorityCameras { get; set; } = new();

    /// <summary>
    /// How to filter out fields from POS Data
    /// </summary>
    public List<VigilPOSIgnoreText> POSIgnoreFields { get; set; }  = new();

    /// <summary>
    /// Empty by default, so amounts are shown with no currency prefix until this is set.
    /// </summary>
    public string POSCurrencySymbol { get; set; } = "";
    #endregion

    #region VA Retention - General
    /// <summary>
    /// Days to keep ANPR results; only applied when MaxVAANPRDaysEnabled is true, which defaults to
    /// false.
    /// </summary>
    public int MaxVAANPRDays { get; set; } = 90;
    /// <summary>
    /// Days to keep face results; paired with MaxVAFaceDaysEnabled, off by default.
    /// </summary>
    public int MaxVAFaceDays { get; set; } = 90;
    /// <summary>
    /// Days to keep demographic results; paired with MaxVADemoDaysEnabled, off by default.
    /// </summary>
    public int MaxVADemoDays { get; set; } = 90;
    /// <summary>
    /// With these flags false, the 90-day values above are kept but have no effect.
    /// </summary>
    public bool MaxVAANPRDaysEnabled { get; set; } = false;
    public bool MaxVAFaceDaysEnabled { get; set; } = false;
    public bool MaxVADemoDaysEnabled { get; set; } = false;
    #endregion
}

/// <summary>
/// One POS input stream, over serial or IP, together with its logging and dwell-alarm behaviour.
/// </summary>
public class VigilPOSConnectionSettings : VigilSettingsBase<VigilPOSConnectionSettings>
{
    /// <summary>
    /// This is not the "ID" of the Connection, or a simple index.
    /// It is a way of specifying the POS Index / Number, what the users see.
    /// Eg, if you have one connection, it's POS 1, so Connection Number is 1.
    /// If you have two POS setup, one on serial 1, one on serial 2
    /// You can't assign the second POS connection to serial 1, because POS 1 would be ambiguous.
    /// So you would set the second connection Connection Number to be 2, so it knows it's POS 2.
    /// </summary>
    public int ConnectionNumber { get; set; } = 1;

    /// <summary>
    /// Does this POS connection have any alarm behaviors enabled.
    /// </summary>
    public bool AlarmEnabled { get; set; }
    /// <summary>
    /// The Output Relay to trigger on the alarm event
    /// </summary>
    public int AlarmOutputRelay { get; set; }

    /// <summary>
    /// A connection can stay configured while this is false.
    /// </summary>
    public bool Enabled { get; set; }

    /// <summary>
    ///  The POS Type. Caps index
    /// </summary>
    public int POSType { get; set; }

    /// <summary>
    /// Serial or IP
    /// </summary>
    public EnumPOSConnectionType ConnectionType { get; set; } = EnumPOSConnectionType.Serial;

    /// <summary>
    /// If this POSConnection is connected via serial port, this is the com port used.
    /// </summary>
    public int COMPort { get; set; }
    /// <summary>
    /// If this POSConnection is connected via IP port, this is the ip port used.
    /// </summary>
    public int IPPort { get; set; } = 1000;
    /// <summary>
    /// If this POSConnection is connected via IP/UDP port, this is the udp port used.
    /// </summary>
    public int UDPPort { get; set; } = 1000;

    /// <summary>
    /// The Network card to bind to when listening for txn data
    /// </summary>
    public string InterfaceAddress { get; set; } = "";

    //the multicast address to send data to / listen to
    public string MulticastAddress { get; set; } = "230.0.0.1";


    /// <summary>
    /// Logging is on by default; an empty LoggingPath leaves the location to whatever reads this
    /// setting.
    /// </summary>
    public bool LoggingEnabled { get; set; } = true;
    public string LoggingPath { get; set; } = "";

    #region Dwell Alarm
    /// <summary>
    /// How long should the dwell alarm stay on.
    /// > 0 is seconds, -1 is milliseconds.
    /// </summary>
    public int AlarmDwellTime { get; set; } = 5;
    /// <summary>
    /// Whether the Alarm is pulsed instead of self-latching on the Output Relay.
    /// </summary>
    public bool AlarmPulsed { get; set; } = true;
    /// <summary>
    /// The Filter for Dwell Alarm
    /// </summary>
    public VigilPOSFilterSettings AlarmFilter { get; set; } = new();
    #endregion
}

/// <summary>
/// Filter for the above types
/// </summary>
public class VigilPOSIgnoreText : VigilSettingsBase<VigilPOSIgnoreText>
{
    /// <summary>
    /// The POS Field that we want to capture only.
    /// Specify `any` for any fields.
    /// </summary>
    public EnumPOSIgnoreTextField Field { get; set; }

    /// <summary>
    /// The phrase to ignore when writing to POS database
    /// </summary>
    public string Text { get; set; } = "";
}

/// <summary>
/// Maps a register to the camera and preset to point at; lists of these are held per key in
/// VigilDataRoot.PriorityCameras.
/// </summary>
public class VigilPOSPriorityCamera : VigilSettingsBase<VigilPOSPriorityCamera>
{
    /// <summary>
    /// The register number if any.
    /// </summary>
    public int Register { get; set; }
    /// <summary>
    /// Camera channel to use for this register.
    /// </summary>
    public int Camera { get; set; }
    /// <summary>
    /// PTZ preset on that camera to recall.
    /// </summary>
    public int Preset { get; set; }
}

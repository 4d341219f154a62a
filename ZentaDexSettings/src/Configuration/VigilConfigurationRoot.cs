/*
 * Gathers the settings sections into one root object, with each property starting as a new empty
 * instance so a fresh root has every section. The whole tree serializes as a single JSON document
 * through the inherited ToJson and FromJson, and sections missing from the JSON keep these
 * defaults.
 */
using ZentaDex.Settings.Configuration.Audio;
using ZentaDex.Settings.Configuration.CameraSetup;
using ZentaDex.Settings.Configuration.COMPorts;
using ZentaDex.Settings.Configuration.Data;
using ZentaDex.Settings.Configuration.EmailOverview;
using ZentaDex.Settings.Configuration.ExternalAnalytics;
using ZentaDex.Settings.Configuration.MediaDrives;
using ZentaDex.Settings.Configuration.OS;
using ZentaDex.Settings.Configuration.RelaysAlarms;
using ZentaDex.Settings.Configuration.ServerSettings;
using ZentaDex.Settings.Configuration.Users;
using ZentaDex.Settings.Configuration.VCACore;

namespace ZentaDex.Settings.Configuration;

public class VigilConfigurationRoot : VigilSettingsBase<VigilConfigurationRoot>
{
    public VigilCameraSetupRoot CameraSetup { get; set; } = new();
    /// <summary>
    /// Unlike the other sections, this one is typed ZentaDexSettingsRoot from the ServerSettings
    /// namespace.
    /// </summary>
    public ZentaDexSettingsRoot ServerSettings { get; set; } = new();
    public VigilMediaDrivesRoot MediaDrives { get; set; } = new();
    public VigilCOMPortsRoot COMPorts { get; set; } = new();
    public VigilUsersRoot Users { get; set; } = new();
    public VigilRelaysAlarmsRoot RelaysAlarms { get; set; } = new();
    public VigilDataRoot Data { get; set; } = new();
    public VigilAudioRoot Audio { get; set; } = new();
    public VigilEmailOverviewRoot EmailOverview { get; set; } = new();
    public VigilExternalAnalyticsRoot ExternalAnalytics { get; set; } = new();
    public VigilOSSettingsRoot OSSettings { get; set; } = new();
    public VigilVCACoreRoot VCACoreSettings { get; set; } = new();
}

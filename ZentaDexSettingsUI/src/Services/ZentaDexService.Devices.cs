using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ZentaDex.Settings.Capabilities;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.OS;
using ZentaDex.Settings.Support;
using ZentaDex.Settings.Support.Onvif;
using Command = ZentaDex.Net.VigilRequest.Command;

namespace ZentaDex.Settings.UI;

/// <summary>
/// Device and server-host work the server proxies (ONVIF, Axis, on-camera VCA, VCA Core servers, drive
/// set-up, the file system), sent in the RemoteServerSettings form with the parameters as fields. A data
/// answer comes in "JSON" (or Base64 "ImageBytes"/"FileData"), an action reports "Success"; an answer
/// without them (a server with no such operation) is a failure.
/// </summary>
public partial class ZentaDexService
{
    private Task<Answer?> Device(string op, string operation, (string Key, object? Value)[] fields,
        Action<int, int>? progress = null, CancellationToken cancelToken = default)
        => Send(Command.eRemoteServerSettingsCommand, [("Operator", op), ("Operation", operation), .. fields], 120, progress, cancelToken);

    private static async Task<bool> Done(Task<Answer?> answer) => (await answer)?.Is("Success") == true;

    private static async Task<T?> Json<T>(Task<Answer?> answer) where T : class => (await answer)?.Json<T>();

    private static (string, object?)[] File(string localFile) => [("FileName", Path.GetFileName(localFile)), ("FileData", System.IO.File.ReadAllBytes(localFile))];

    #region Server host: drives, file system, network

    public Task<List<VigilDiskDriveCaps>?> GetDiskDrives() => Json<List<VigilDiskDriveCaps>>(Device("FILESYSTEM", "GETDISKDRIVES", []));

    public async Task<FolderInfoResult> GetFolderInfo(string path, bool fileMode, string filter)
        => new() { FolderInfo = await Json<FolderInfo>(Device("FILESYSTEM", "GETFOLDERINFO", [("Path", path), ("FileMode", fileMode), ("Filter", filter)])) };

    public async Task<CreateFolderResult> CreateFolder(string path)
    {
        Answer? a = await Device("FILESYSTEM", "CREATEFOLDER", [("Path", path)]);
        return new CreateFolderResult { Created = a?.Is("Success") == true, Error = a?["Error"] ?? "" };
    }

    public async Task<DeleteFolderResult> DeleteFolder(string path)
    {
        Answer? a = await Device("FILESYSTEM", "DELETEFOLDER", [("Path", path)]);
        return new DeleteFolderResult { Deleted = a?.Is("Success") == true, Error = a?["Error"] ?? "" };
    }

    public Task<List<VigilHardDriveStatus>?> GetHardDriveStatus() => Json<List<VigilHardDriveStatus>>(Device("MEDIADRIVES", "GETHARDDRIVESTATUS", []));

    public Task<bool> CleanUpDrives() => Done(Device("MEDIADRIVES", "CLEANUPDRIVES", []));

    public async Task GetNewDriveCandidates(List<string> fillMe)
        => fillMe.AddRange(await Json<List<string>>(Device("MEDIADRIVES", "GETNEWDRIVECANDIDATES", [])) ?? []);

    public Task<bool> InitNewDriver(string driver) => Done(Device("MEDIADRIVES", "INITNEWDRIVE", [("Drive", driver)]));

    public Task<List<NetworkInterface>?> GetNetworkInterfaces() => Json<List<NetworkInterface>>(Device("MASTER", "GETNETWORKINTERFACES", []));

    public Task<bool> ResetPoePower() => Done(Device("RESETPOEPOWER", "", []));

    public Task<bool> TestZentaDexLiveConnection(string ip, int dataPort, string user, string password, int channel)
        => Done(Device("TESTZENTADEXLIVECONNECTION", "", [("IP", ip), ("DataPort", dataPort), ("Username", user), ("Password", password), ("Channel", channel)]));

    #endregion

    #region ONVIF

    private Task<Answer?> Onvif(string operation, string ip, int port, bool https, string user, string password, params (string, object?)[] more)
        => Device("ONVIF", operation, [("IP", ip), ("Port", port), ("HTTPS", https), ("Username", user), ("Password", password), .. more]);

    public Task<List<OnvifCamera>?> DetectOnvifCameras() => Json<List<OnvifCamera>>(Device("ONVIF", "DETECTONVIFCAMERAS", []));

    public async Task TriggerCameraDetectProbe() => await Device("ONVIF", "TRIGGERCAMERADETECTPROBE", []);

    public Task<OnvifCameraInfo?> GetOnvifCameraInfo(string ip, int port, bool https, string user, string password)
        => Json<OnvifCameraInfo>(Onvif("GETONVIFCAMERAINFO", ip, port, https, user, password));

    public Task<OnvifCameraNetworkInfo?> GetOnvifCameraNetworkInfo(string ip, int port, bool https, string user, string password)
        => Json<OnvifCameraNetworkInfo>(Onvif("GETONVIFCAMERANETWORKINFO", ip, port, https, user, password));

    /// <summary>The camera's result code; -2 when the server gave none.</summary>
    public async Task<int> SetOnvifCameraNetworkInfo(string ip, int port, bool https, string user, string password, OnvifCameraNetworkInfo info, bool isCpro)
        => int.TryParse((await Onvif("SETONVIFCAMERANETWORKINFO", ip, port, https, user, password, ("NetworkInfo", info), ("IsCpro", isCpro)))?["ResultCode"], out int code) ? code : -2;

    public Task<bool> ChangeCameraPassword(string ip, int port, bool https, string user, string password, string newPassword)
        => Done(Onvif("CHANGECAMERAPASSWORD", ip, port, https, user, password, ("NewPassword", newPassword)));

    public async Task<byte[]?> GetOnvifDeviceSnapshot(string ip, int port, bool https, string user, string password, string profileToken)
        => (await Onvif("GETONVIFDEVICESNAPSHOT", ip, port, https, user, password, ("ProfileToken", profileToken)))?.Bytes("ImageBytes");

    public Task<OnvifSystemDateAndTime?> GetOnvifSystemDateAndTime(string ip, int port, bool https, string user, string password)
        => Json<OnvifSystemDateAndTime>(Onvif("GETONVIFSYSTEMDATEANDTIME", ip, port, https, user, password));

    public Task<bool> SetOnvifSystemDateAndTime(string ip, int port, bool https, string user, string password, OnvifSystemDateAndTime dateAndTime)
        => Done(Onvif("SETONVIFSYSTEMDATEANDTIME", ip, port, https, user, password, ("JSON", dateAndTime)));

    public Task<List<OnvifVideoEncoderConfiguration>?> GetOnvifVideoEncoderConfigs(string ip, int port, bool https, string user, string password)
        => Json<List<OnvifVideoEncoderConfiguration>>(Onvif("GETONVIFVIDEOENCODERCONFIGS", ip, port, https, user, password));

    public Task<List<OnvifVideoEncoderConfiguration2>?> GetOnvifVideoEncoderConfigs2(string ip, int port, bool https, string user, string password)
        => Json<List<OnvifVideoEncoderConfiguration2>>(Onvif("GETONVIFVIDEOENCODERCONFIGS2", ip, port, https, user, password));

    public Task<bool> SetOnvifVideoEncoderConfigs(string ip, int port, bool https, string user, string password, List<OnvifVideoEncoderConfiguration> configs)
        => Done(Onvif("SETONVIFVIDEOENCODERCONFIGS", ip, port, https, user, password, ("JSON", configs)));

    public Task<bool> SetOnvifVideoEncoderConfigs2(string ip, int port, bool https, string user, string password, List<OnvifVideoEncoderConfiguration2> configs)
        => Done(Onvif("SETONVIFVIDEOENCODERCONFIGS2", ip, port, https, user, password, ("JSON", configs)));

    public Task<OnvifVideoEncoderConfigurationOptions?> GetOnvifVideoEncoderOptions(string ip, int port, bool https, string user, string password, string profileToken, string encoderToken)
        => Json<OnvifVideoEncoderConfigurationOptions>(Onvif("GETONVIFVIDEOENCODEROPTIONS", ip, port, https, user, password, ("ProfileToken", profileToken), ("EncoderToken", encoderToken)));

    public Task<List<OnvifVideoEncoderConfigurationOptions2>?> GetOnvifVideoEncoderOptions2(string ip, int port, bool https, string user, string password, string profileToken, string encoderToken)
        => Json<List<OnvifVideoEncoderConfigurationOptions2>>(Onvif("GETONVIFVIDEOENCODEROPTIONS2", ip, port, https, user, password, ("ProfileToken", profileToken), ("EncoderToken", encoderToken)));

    public Task<List<OnvifVideoSourceConfiguration>?> GetOnvifVideoSourceConfigs(string ip, int port, bool https, string user, string password)
        => Json<List<OnvifVideoSourceConfiguration>>(Onvif("GETONVIFVIDEOSOURCECONFIGS", ip, port, https, user, password));

    public Task<OnvifVideoSourceConfigurationOptions?> GetOnvifVideoSourceConfigOptions(string ip, int port, bool https, string user, string password, string profileToken, string videoSourceToken)
        => Json<OnvifVideoSourceConfigurationOptions>(Onvif("GETONVIFVIDEOSOURCECONFIGOPTIONS", ip, port, https, user, password, ("ProfileToken", profileToken), ("VideoSourceToken", videoSourceToken)));

    public Task<bool> SetOnvifVideoSourceConfig(string ip, int port, bool https, string user, string password, OnvifVideoSourceConfiguration config)
        => Done(Onvif("SETONVIFVIDEOSOURCECONFIG", ip, port, https, user, password, ("JSON", config)));

    public Task<OnvifImagingSettings?> GetOnvifImagingSettings(string ip, int port, bool https, string user, string password, string videoSourceToken)
        => Json<OnvifImagingSettings>(Onvif("GETONVIFIMAGINGSETTINGS", ip, port, https, user, password, ("VideoSourceToken", videoSourceToken)));

    public Task<OnvifImagingOptions?> GetOnvifImagingOptions(string ip, int port, bool https, string user, string password, string videoSourceToken)
        => Json<OnvifImagingOptions>(Onvif("GETONVIFIMAGINGOPTIONS", ip, port, https, user, password, ("VideoSourceToken", videoSourceToken)));

    public Task<bool> SetOnvifImagingSettings(string ip, int port, bool https, string user, string password, string videoSourceToken, OnvifImagingSettings settings)
        => Done(Onvif("SETONVIFIMAGINGSETTINGS", ip, port, https, user, password, ("VideoSourceToken", videoSourceToken), ("JSON", settings)));

    public Task<bool> OnvifUpdateFirmware(string ip, int port, bool https, string user, string password, string firmwareFile, Action<int, int> progress, CancellationToken cancelToken)
        => Done(Device("ONVIF", "ONVIFUPDATEFIRMWARE", [("IP", ip), ("Port", port), ("HTTPS", https), ("Username", user), ("Password", password), .. File(firmwareFile)], progress, cancelToken));

    public Task<bool> RebootOnvifCamera(string ip, int port, bool https, string user, string password)
        => Done(Onvif("REBOOTONVIFCAMERA", ip, port, https, user, password));

    public async Task<List<OnvifDigitalInput>> GetOnvifDigitalInputs(string ip, int port, bool https, string user, string password)
        => await Json<List<OnvifDigitalInput>>(Onvif("GETONVIFDIGITALINPUTS", ip, port, https, user, password)) ?? [];

    public async Task<List<OnvifRelayOutput>> GetOnvifRelayOutputs(string ip, int port, bool https, string user, string password)
        => await Json<List<OnvifRelayOutput>>(Onvif("GETONVIFRELAYOUTPUTS", ip, port, https, user, password)) ?? [];

    public Task<OnvifEventProperties?> GetOnvifEventProperties(string ip, int port, bool https, string user, string password)
        => Json<OnvifEventProperties>(Onvif("GETONVIFEVENTPROPERTIES", ip, port, https, user, password));

    #endregion

    #region Axis

    private Task<Answer?> Axis(string operation, string ip, int port, string user, string password, params (string, object?)[] more)
        => Device("AXIS", operation, [("IP", ip), ("Port", port), ("Username", user), ("Password", password), .. more]);

    public Task<AxisConfiguration?> GetAxisConfiguration(string ip, int port, string user, string password)
        => Json<AxisConfiguration>(Axis("GETAXISCONFIGURATION", ip, port, user, password));

    public Task<bool> SetAxisConfiguration(string ip, int port, string user, string password, AxisConfiguration config)
        => Done(Axis("SETAXISCONFIGURATION", ip, port, user, password, ("JSON", config)));

    public Task<AxisMetadataOverlayOptions?> GetAxisMetadataOverlayOptions(string ip, int port, string user, string password)
        => Json<AxisMetadataOverlayOptions>(Axis("GETAXISMETADATAOVERLAYOPTIONS", ip, port, user, password));

    public Task<bool> SetAxisMetadataOverlayOptions(string ip, int port, string user, string password, AxisMetadataOverlayOptions options)
        => Done(Axis("SETAXISMETADATAOVERLAYOPTIONS", ip, port, user, password, ("JSON", options)));

    public Task<bool> ResetAxisAccumulatedCounts(string ip, int port, string user, string password, int scenarioId)
        => Done(Axis("RESETAXISACCUMULATEDCOUNTS", ip, port, user, password, ("ScenarioID", scenarioId)));

    public Task<bool> ResetAxisPassthrough(string ip, int port, string user, string password, int scenarioId)
        => Done(Axis("RESETAXISPASSTHROUGH", ip, port, user, password, ("ScenarioID", scenarioId)));

    #endregion

    #region On-camera VCA and camera plugins

    private Task<Answer?> Vca(string operation, string ip, string user, string password, params (string, object?)[] more)
        => Device("VCA", operation, [("IP", ip), ("Username", user), ("Password", password), .. more]);

    public Task<List<CameraPluginInfo>?> GetCameraPluginInfo(string ip, string user, string password)
        => Json<List<CameraPluginInfo>>(Vca("GETCAMERAPLUGININFO", ip, user, password));

    public Task<VCAPluginUpdateStatus?> GetPluginUpdateStatus(string ip, string user, string password)
        => Json<VCAPluginUpdateStatus>(Vca("GETPLUGINUPDATESTATUS", ip, user, password));

    public Task<bool> UploadCameraPlugin(string ip, string user, string password, string file, Action<int, int> progress, CancellationToken cancelToken)
        => Done(Device("VCA", "UPLOADCAMERAPLUGIN", [("IP", ip), ("Username", user), ("Password", password), .. File(file)], progress, cancelToken));

    public Task<VCACapabilties?> GetVCACapabilities(string ip, string user, string password, int channel)
        => Json<VCACapabilties>(Vca("GETVCACAPABILITIES", ip, user, password, ("Channel", channel)));

    public Task<VCAEventActionCaps?> GetVCAEventActionCaps(string ip, string user, string password, int channel)
        => Json<VCAEventActionCaps>(Vca("GETVCAEVENTACTIONCAPS", ip, user, password, ("Channel", channel)));

    public Task<VCACreateResult?> CreateVCARule(string ip, string user, string password, int channel, VCAZone? zone, VCAObservable? observable, VCAObservable? filter, VCAObservable? sourceFilter)
        => Json<VCACreateResult>(Vca("CREATEVCARULE", ip, user, password, ("Channel", channel), ("Zone", zone), ("Observable", observable), ("ObservableFilter", filter), ("ObservableSourceFilter", sourceFilter)));

    public Task<bool> ModifyVCARule(string ip, string user, string password, int channel, long zoneId, VCAZone? zone, long? observableId, VCAObservable? observable,
        long? filterId, VCAObservable? filter, long? sourceFilterId, VCAObservable? sourceFilter)
        => Done(Vca("MODIFYVCARULE", ip, user, password, ("Channel", channel), ("ZoneID", zoneId), ("Zone", zone), ("ObservableID", observableId), ("Observable", observable),
            ("ObservableFilterID", filterId), ("ObservableFilter", filter), ("ObservableSourceFilterID", sourceFilterId), ("ObservableSourceFilter", sourceFilter)));

    public Task<bool> DeleteVCARule(string ip, string user, string password, int channel, long zoneId, long? observableId, long? filterId, long? sourceFilterId)
        => Done(Vca("DELETEVCARULE", ip, user, password, ("Channel", channel), ("ZoneID", zoneId), ("ObservableID", observableId), ("ObservableFilterID", filterId), ("ObservableSourceFilterID", sourceFilterId)));

    public Task<VCACreateResult?> CreateVCAObservable(string ip, string user, string password, int channel, VCAObservable? observable)
        => Json<VCACreateResult>(Vca("CREATEVCAOBSERVABLE", ip, user, password, ("Channel", channel), ("Observable", observable)));

    public Task<bool> ModifyVCAObservable(string ip, string user, string password, int channel, long id, VCAObservable? observable)
        => Done(Vca("MODIFYVCAOBSERVABLE", ip, user, password, ("Channel", channel), ("ObservableID", id), ("Observable", observable)));

    public Task<bool> DeleteVCAObservable(string ip, string user, string password, int channel, long id)
        => Done(Vca("DELETEVCAOBSERVABLE", ip, user, password, ("Channel", channel), ("ObservableID", id)));

    public Task<bool> SetVCAEventActionSettings(string ip, string user, string password, int channel, long triggerId, VCARuleEventAction action)
        => Done(Vca("SETVCAEVENTACTIONSETTINGS", ip, user, password, ("Channel", channel), ("TriggerObservableID", triggerId), ("JSON", action)));

    public Task<bool> SetVCACounterValue(string ip, string user, string password, int channel, long observableId, int value)
        => Done(Vca("SETVCACOUNTERVALUE", ip, user, password, ("Channel", channel), ("ObservableID", observableId), ("Value", value)));

    public Task<bool> SetVCAEnabled(string ip, string user, string password, bool enabled)
        => Done(Vca("SETVCAENABLED", ip, user, password, ("Enabled", enabled)));

    public Task<bool> SetVCAEngineConfig(string ip, string user, string password, int channel, string trackingEngine, string engineMode, bool needHead)
        => Done(Vca("SETVCAENGINECONFIG", ip, user, password, ("Channel", channel), ("TrackingEngine", trackingEngine), ("EngineMode", engineMode), ("NeedHead", needHead)));

    public Task<VCABIASettings?> GetVCABIASettings(string ip, string user, string password, int channel)
        => Json<VCABIASettings>(Vca("GETVCABIASETTINGS", ip, user, password, ("Channel", channel)));

    public Task<bool> SetVCABIASettings(string ip, string user, string password, int channel, VCABIASettings settings)
        => Done(Vca("SETVCABIASETTINGS", ip, user, password, ("Channel", channel), ("JSON", settings)));

    public Task<VCAFaceProfileGroups?> GetVCAFaceProfileGroups(string ip, string user, string password, int channel)
        => Json<VCAFaceProfileGroups>(Vca("GETVCAFACEPROFILEGROUPS", ip, user, password, ("Channel", channel)));

    public Task<bool> ApplyVCALicense(string ip, string user, string password, int channel, string activationKey)
        => Done(Vca("APPLYVCALICENSE", ip, user, password, ("Channel", channel), ("ActivationKey", activationKey)));

    public Task<bool> DeleteVCALicense(string ip, string user, string password, int channel, string licenseIndex)
        => Done(Vca("DELETEVCALICENSE", ip, user, password, ("Channel", channel), ("LicenseIndex", licenseIndex)));

    public Task<List<string>?> GetVCASoundFiles(string ip, string user, string password, int channel)
        => Json<List<string>>(Vca("GETVCASOUNDFILES", ip, user, password, ("Channel", channel)));

    public Task<bool> PlayVCASoundFile(string ip, string user, string password, int channel, string name)
        => Done(Vca("PLAYVCASOUNDFILE", ip, user, password, ("Channel", channel), ("Name", name)));

    public async Task<bool> DownloadVCASoundFile(string ip, string user, string password, int channel, string name, string localFile)
    {
        byte[]? data = (await Vca("DOWNLOADVCASOUNDFILE", ip, user, password, ("Channel", channel), ("Name", name)))?.Bytes("FileData");
        if (data == null)
            return false;
        await System.IO.File.WriteAllBytesAsync(localFile, data);
        return true;
    }

    public Task<bool> DeleteVCASoundFile(string ip, string user, string password, int channel, string name)
        => Done(Vca("DELETEVCASOUNDFILE", ip, user, password, ("Channel", channel), ("Name", name)));

    public Task<bool> UploadVCASoundFile(string ip, string user, string password, int channel, string localFile)
        => Done(Vca("UPLOADVCASOUNDFILE", ip, user, password, [("Channel", channel), .. File(localFile)]));

    public Task<bool> UploadVCAVoiceModelFile(string ip, string user, string password, string localFile)
        => Done(Vca("UPLOADVCAVOICEMODELFILE", ip, user, password, File(localFile)));

    public Task<bool> AssignVCAAlarmSound(string ip, string user, string password, int channel, string name)
        => Done(Vca("ASSIGNVCAALARMSOUND", ip, user, password, ("Channel", channel), ("Name", name)));

    public Task<bool> VCATextToAudio(string ip, string user, string password, int channel, string file, string text)
        => Done(Vca("VCATEXTTOAUDIO", ip, user, password, ("Channel", channel), ("Name", file), ("Text", text)));

    #endregion

    #region VCA Core servers

    private Task<Answer?> VcaServer(string operation, string ip, int port, string user, string password, params (string, object?)[] more)
        => Device("VCASERVER", operation, [("IP", ip), ("Port", port), ("Username", user), ("Password", password), .. more]);

    public Task<List<VCAServer>?> GetVCAServers() => Json<List<VCAServer>>(Device("VCASERVER", "GETVCASERVERS", []));

    public async Task TriggerVCAServerDetection(bool clearDevices) => await Device("VCASERVER", "TRIGGERVCASERVERDETECTION", [("ClearDevices", clearDevices)]);

    public Task<VCACapabilties?> GetVCAServerCaps(string ip, int port, string user, string password)
        => Json<VCACapabilties>(VcaServer("GETVCASERVERCAPS", ip, port, user, password));

    public Task<bool> UpdateVCAServerNetwork(string ip, int port, string user, string password, VCANetwork network)
        => Done(VcaServer("UPDATEVCASERVERNETWORK", ip, port, user, password, ("JSON", network)));

    public Task<bool> ApplyVCAServerLicense(string ip, int port, string user, string password, string activationKey)
        => Done(VcaServer("APPLYVCASERVERLICENSE", ip, port, user, password, ("ActivationKey", activationKey)));

    public Task<bool> DeleteVCAServerLicense(string ip, int port, string user, string password, string licenseIndex)
        => Done(VcaServer("DELETEVCASERVERLICENSE", ip, port, user, password, ("LicenseIndex", licenseIndex)));

    public Task<bool> UpdateVCAServerTrackerEngine(string ip, int port, string user, string password, int channel, VCAChannel vcaChannel)
        => Done(VcaServer("UPDATEVCASERVERTRACKERENGINE", ip, port, user, password, ("Channel", channel), ("JSON", vcaChannel)));

    public Task<bool> AddVCAServerZone(string ip, int port, string user, string password, VCAZone? zone)
        => Done(VcaServer("ADDVCASERVERZONE", ip, port, user, password, ("Zone", zone)));

    public Task<bool> ModifyVCAServerZone(string ip, int port, string user, string password, uint zoneId, VCAZone? zone)
        => Done(VcaServer("MODIFYVCASERVERZONE", ip, port, user, password, ("ZoneID", zoneId), ("Zone", zone)));

    public Task<bool> DeleteVCAServerZone(string ip, int port, string user, string password, uint zoneId)
        => Done(VcaServer("DELETEVCASERVERZONE", ip, port, user, password, ("ZoneID", zoneId)));

    public Task<bool> AddVCAServerRule(string ip, int port, string user, string password, VCAObservable? rule)
        => Done(VcaServer("ADDVCASERVERRULE", ip, port, user, password, ("Observable", rule)));

    public Task<bool> ModifyVCAServerRule(string ip, int port, string user, string password, int id, VCAObservable? rule)
        => Done(VcaServer("MODIFYVCASERVERRULE", ip, port, user, password, ("ObservableID", id), ("Observable", rule)));

    public Task<bool> DeleteVCAServerRule(string ip, int port, string user, string password, int id)
        => Done(VcaServer("DELETEVCASERVERRULE", ip, port, user, password, ("ObservableID", id)));

    #endregion
}

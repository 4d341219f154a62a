using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.LogicalTree;
using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views
{
    public partial class ServerSettingsTabView : UserControl
    {
        [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
        [ExcludeFromCodeCoverage]
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
            }

            var __nameScopeLocal = this.FindNameScope();
            TextBoxSiteName = (VigilTextBox?)__nameScopeLocal?.Find("TextBoxSiteName");
            CheckBoxUseClientAsMainInterface = (CheckBox?)__nameScopeLocal?.Find("CheckBoxUseClientAsMainInterface");
            TabItemGeneral = (TabItem?)__nameScopeLocal?.Find("TabItemGeneral");
            CheckBoxAllowAutoDetect = (CheckBox?)__nameScopeLocal?.Find("CheckBoxAllowAutoDetect");
            CheckBoxNetworkLoggingEnabled = (CheckBox?)__nameScopeLocal?.Find("CheckBoxNetworkLoggingEnabled");
            CheckBoxRedundantServerEnabled = (CheckBox?)__nameScopeLocal?.Find("CheckBoxRedundantServerEnabled");
            CheckBoxUserAuditEnabled = (CheckBox?)__nameScopeLocal?.Find("CheckBoxUserAuditEnabled");
            ButtonUserAuditSettings = (Button?)__nameScopeLocal?.Find("ButtonUserAuditSettings");
            CheckBoxWatchdogEnabled = (CheckBox?)__nameScopeLocal?.Find("CheckBoxWatchdogEnabled");
            ButtonTestWatchdog = (Button?)__nameScopeLocal?.Find("ButtonTestWatchdog");
            CheckBoxShowAcknowledgeableErrorsEnabled = (CheckBox?)__nameScopeLocal?.Find("CheckBoxShowAcknowledgeableErrorsEnabled");
            CheckBoxScreenSaverEnabled = (CheckBox?)__nameScopeLocal?.Find("CheckBoxScreenSaverEnabled");
            NumericUpDownScreenSaverTimeout = (NumericUpDown?)__nameScopeLocal?.Find("NumericUpDownScreenSaverTimeout");
            ButtonTCPIPPorts = (Button?)__nameScopeLocal?.Find("ButtonTCPIPPorts");
            ButtonResetInitialFootageDate = (Button?)__nameScopeLocal?.Find("ButtonResetInitialFootageDate");
            ButtonAnalogMultiplexer = (Button?)__nameScopeLocal?.Find("ButtonAnalogMultiplexer");
            TabItemStartup = (TabItem?)__nameScopeLocal?.Find("TabItemStartup");
            CheckBoxRunSentinelEnabled = (CheckBox?)__nameScopeLocal?.Find("CheckBoxRunSentinelEnabled");
            CheckBoxSentinelFootageCheckEnabled = (CheckBox?)__nameScopeLocal?.Find("CheckBoxSentinelFootageCheckEnabled");
            NumericUpDownSentinelFootageCheckThreshold = (NumericUpDown?)__nameScopeLocal?.Find("NumericUpDownSentinelFootageCheckThreshold");
            CheckBoxKioskModeEnabled = (CheckBox?)__nameScopeLocal?.Find("CheckBoxKioskModeEnabled");
            CheckBoxDisableClientControlBox = (CheckBox?)__nameScopeLocal?.Find("CheckBoxDisableClientControlBox");
            CheckBoxDisableClientMinMaxButtons = (CheckBox?)__nameScopeLocal?.Find("CheckBoxDisableClientMinMaxButtons");
            CheckBoxLogonLimitEnabled = (CheckBox?)__nameScopeLocal?.Find("CheckBoxLogonLimitEnabled");
            ButtonResetLogonLimit = (Button?)__nameScopeLocal?.Find("ButtonResetLogonLimit");
            CheckBoxRebootEnabled = (CheckBox?)__nameScopeLocal?.Find("CheckBoxRebootEnabled");
            NumericUpDownRebootPeriod = (NumericUpDown?)__nameScopeLocal?.Find("NumericUpDownRebootPeriod");
            ComboBoxRebootPeriodInterval = (ComboBox?)__nameScopeLocal?.Find("ComboBoxRebootPeriodInterval");
            CheckBoxRebootDayEnabled = (CheckBox?)__nameScopeLocal?.Find("CheckBoxRebootDayEnabled");
            ComboBoxRebootDay = (ComboBox?)__nameScopeLocal?.Find("ComboBoxRebootDay");
            CheckBoxRebootHourEnabled = (CheckBox?)__nameScopeLocal?.Find("CheckBoxRebootHourEnabled");
            TabItemSearch = (TabItem?)__nameScopeLocal?.Find("TabItemSearch");
            CheckBoxLimitSearchToOneDay = (CheckBox?)__nameScopeLocal?.Find("CheckBoxLimitSearchToOneDay");
            CheckBoxRealTimeVideoAuthentication = (CheckBox?)__nameScopeLocal?.Find("CheckBoxRealTimeVideoAuthentication");
            CheckBoxDisplayPOSDataOSD = (CheckBox?)__nameScopeLocal?.Find("CheckBoxDisplayPOSDataOSD");
            CheckBoxExportAuditing = (CheckBox?)__nameScopeLocal?.Find("CheckBoxExportAuditing");
            TextBoxExportAuditFileDir = (VigilTextBox?)__nameScopeLocal?.Find("TextBoxExportAuditFileDir");
            ButtonExportAuditingFolder = (Button?)__nameScopeLocal?.Find("ButtonExportAuditingFolder");
            TabItemCameras = (TabItem?)__nameScopeLocal?.Find("TabItemCameras");
            RadioButtonNTSCCameras = (RadioButton?)__nameScopeLocal?.Find("RadioButtonNTSCCameras");
            RadioButtonPALCameras = (RadioButton?)__nameScopeLocal?.Find("RadioButtonPALCameras");
            ButtonOSDCaptionSettings = (Button?)__nameScopeLocal?.Find("ButtonOSDCaptionSettings");
            ButtonScheduledStillShotsSettings = (Button?)__nameScopeLocal?.Find("ButtonScheduledStillShotsSettings");
            TabItemClients = (TabItem?)__nameScopeLocal?.Find("TabItemClients");
            CheckBoxRapidStreamOnLive = (CheckBox?)__nameScopeLocal?.Find("CheckBoxRapidStreamOnLive");
            CheckBoxRapidStreamOnPlayback = (CheckBox?)__nameScopeLocal?.Find("CheckBoxRapidStreamOnPlayback");
            NumericUpDownRapidStreamMaxCPU = (NumericUpDown?)__nameScopeLocal?.Find("NumericUpDownRapidStreamMaxCPU");
            NumericUpDownMaxLiveConnections = (NumericUpDown?)__nameScopeLocal?.Find("NumericUpDownMaxLiveConnections");
            NumericUpDownMaxPlaybackConnections = (NumericUpDown?)__nameScopeLocal?.Find("NumericUpDownMaxPlaybackConnections");
            NumericUpDownMaxDefaultConnections = (NumericUpDown?)__nameScopeLocal?.Find("NumericUpDownMaxDefaultConnections");
            TabItemSequence = (TabItem?)__nameScopeLocal?.Find("TabItemSequence");
            ComboBoxSequenceMonitor = (ComboBox?)__nameScopeLocal?.Find("ComboBoxSequenceMonitor");
            CheckBoxSequenceEnabled = (CheckBox?)__nameScopeLocal?.Find("CheckBoxSequenceEnabled");
            ButtonSequenceControl = (Button?)__nameScopeLocal?.Find("ButtonSequenceControl");
            ButtonAddSequence = (Button?)__nameScopeLocal?.Find("ButtonAddSequence");
            ButtonEditSequence = (Button?)__nameScopeLocal?.Find("ButtonEditSequence");
            ButtonDeleteSequence = (Button?)__nameScopeLocal?.Find("ButtonDeleteSequence");
            ButtonMoveSequenceUp = (Button?)__nameScopeLocal?.Find("ButtonMoveSequenceUp");
            ButtonMoveSequenceDown = (Button?)__nameScopeLocal?.Find("ButtonMoveSequenceDown");
            SequenceCameraItems = (DataGrid?)__nameScopeLocal?.Find("SequenceCameraItems");
            TabItemHardware = (TabItem?)__nameScopeLocal?.Find("TabItemHardware");
            CheckBoxDetectMotionOnSubStream = (CheckBox?)__nameScopeLocal?.Find("CheckBoxDetectMotionOnSubStream");
            NumericUpDownCustomizedGOPInterval = (NumericUpDown?)__nameScopeLocal?.Find("NumericUpDownCustomizedGOPInterval");
            CheckBoxNonRealTimeCaptureAvailable = (CheckBox?)__nameScopeLocal?.Find("CheckBoxNonRealTimeCaptureAvailable");
            CheckBoxCheckHardDriveTemperature = (CheckBox?)__nameScopeLocal?.Find("CheckBoxCheckHardDriveTemperature");
            NumericUpDownHardDriveTemperatureThreshold = (NumericUpDown?)__nameScopeLocal?.Find("NumericUpDownHardDriveTemperatureThreshold");
            ButtonHardDriveInfo = (Button?)__nameScopeLocal?.Find("ButtonHardDriveInfo");
            NumericUpDownScavengerThresholdPercentage = (NumericUpDown?)__nameScopeLocal?.Find("NumericUpDownScavengerThresholdPercentage");
            NumericUpDownMaxLockedFootagePercent = (NumericUpDown?)__nameScopeLocal?.Find("NumericUpDownMaxLockedFootagePercent");
            ButtonAuxDeviceSettings = (Button?)__nameScopeLocal?.Find("ButtonAuxDeviceSettings");
            ButtonKeyboardSettings = (Button?)__nameScopeLocal?.Find("ButtonKeyboardSettings");
            ButtonSubStreamSettings = (Button?)__nameScopeLocal?.Find("ButtonSubStreamSettings");
            ButtonPoePower = (Button?)__nameScopeLocal?.Find("ButtonPoePower");
            TabItemVigilConnect = (TabItem?)__nameScopeLocal?.Find("TabItemVigilConnect");
            CheckBoxVigilConnectEnabled = (CheckBox?)__nameScopeLocal?.Find("CheckBoxVigilConnectEnabled");
            TextBoxVigilConnectAlias = (VigilTextBox?)__nameScopeLocal?.Find("TextBoxVigilConnectAlias");
            CheckBoxVigilConnectTryDirect = (CheckBox?)__nameScopeLocal?.Find("CheckBoxVigilConnectTryDirect");
            ButtonVigilConnectReplaceAlias = (Button?)__nameScopeLocal?.Find("ButtonVigilConnectReplaceAlias");
            ButtonVigilConnectCheckAvailability = (Button?)__nameScopeLocal?.Find("ButtonVigilConnectCheckAvailability");
            ButtonVigilConnectVIGILConnectInfo = (Button?)__nameScopeLocal?.Find("ButtonVigilConnectVIGILConnectInfo");
            ButtonVigilConnectUserSettings = (Button?)__nameScopeLocal?.Find("ButtonVigilConnectUserSettings");
            ButtonVigilConnectTestConnection = (Button?)__nameScopeLocal?.Find("ButtonVigilConnectTestConnection");
            ButtonVigilConnectRegionSettings = (Button?)__nameScopeLocal?.Find("ButtonVigilConnectRegionSettings");
            ButtonVigilConnectTest = (Button?)__nameScopeLocal?.Find("ButtonVigilConnectTest");
            ComboBoxForcePort = (ComboBox?)__nameScopeLocal?.Find("ComboBoxForcePort");
            ButtonVigilConnectDirectConnectionInfo = (Button?)__nameScopeLocal?.Find("ButtonVigilConnectDirectConnectionInfo");
            TabItemSecurity = (TabItem?)__nameScopeLocal?.Find("TabItemSecurity");
            CheckBoxChangeUserPasswordEnabled = (CheckBox?)__nameScopeLocal?.Find("CheckBoxChangeUserPasswordEnabled");
            NumericUpDownChangeUserPasswordPerDays = (NumericUpDown?)__nameScopeLocal?.Find("NumericUpDownChangeUserPasswordPerDays");
            CheckBoxUserLoginAttemptsRetentionEnabled = (CheckBox?)__nameScopeLocal?.Find("CheckBoxUserLoginAttemptsRetentionEnabled");
            NumericUpDownUserLoginAttemptsRetentionMonths = (NumericUpDown?)__nameScopeLocal?.Find("NumericUpDownUserLoginAttemptsRetentionMonths");
            TabItemCOMPortsSettings = (TabItem?)__nameScopeLocal?.Find("TabItemCOMPortsSettings");
            ComboBoxCOMPort = (ComboBox?)__nameScopeLocal?.Find("ComboBoxCOMPort");
            ComboBoxCOMBaud = (ComboBox?)__nameScopeLocal?.Find("ComboBoxCOMBaud");
            ComboBoxCOMDataBits = (ComboBox?)__nameScopeLocal?.Find("ComboBoxCOMDataBits");
            ComboBoxCOMStopBits = (ComboBox?)__nameScopeLocal?.Find("ComboBoxCOMStopBits");
            ComboBoxCOMParity = (ComboBox?)__nameScopeLocal?.Find("ComboBoxCOMParity");
            CheckBoxOffsiteBackupEnabled = (CheckBox?)__nameScopeLocal?.Find("CheckBoxOffsiteBackupEnabled");
            TextBoxOffsiteBackupPath = (VigilTextBox?)__nameScopeLocal?.Find("TextBoxOffsiteBackupPath");
            ButtonOffsiteBackupFolder = (Button?)__nameScopeLocal?.Find("ButtonOffsiteBackupFolder");
            ComboBoxOffsiteBackupInput = (ComboBox?)__nameScopeLocal?.Find("ComboBoxOffsiteBackupInput");
            NumericUpDownOffsiteBackupPreTimer = (NumericUpDown?)__nameScopeLocal?.Find("NumericUpDownOffsiteBackupPreTimer");
            NumericUpDownOffsiteBackupPostTimer = (NumericUpDown?)__nameScopeLocal?.Find("NumericUpDownOffsiteBackupPostTimer");
        }
    }
}

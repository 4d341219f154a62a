/*
 * Exposes the POS and email parts of the settings window as bindable properties over the shared
 * settings object, CurrentPOSConnectionSettings and caps. Most setters write straight into the
 * settings, call SetDirty, and call RefreshUI for computed properties that depend on the changed
 * value. Dialog handlers await ShowDialog and copy the dialog's result back only when OK is set.
 * The email grids are projections that InitializeEmailOverview rebuilds from
 * settings.EmailOverview after each edit, so the settings lists stay the source of truth.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using Avalonia.Media;
using System.Collections.ObjectModel;
using ZentaDex.Net ;
using ReactiveUI ;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.Data;
using ZentaDex.Settings.Configuration.CameraSetup;
using ZentaDex.Settings.Configuration.RelaysAlarms ;
using ZentaDex.Settings.Support;
using ZentaDex.Settings.Capabilities;
using ZentaDex.Settings.UI.Utils;
using Vigil.Localization;
using Vigil.Avalonia;
using Vigil.Avalonia.ViewModels;
using ZentaDex.Settings.Configuration.EmailOverview;

namespace ZentaDex.Settings.UI.ViewModels
{
	public partial class SettingsWindowViewModel : ViewModelBase
	{
		#region POS tab
		public bool POSAlarmEnabled
		{
			get { return CurrentPOSConnectionSettings.AlarmEnabled ; }
			// POSAlarmTriggerEnabled and POSOutputRelayAvailable are computed from AlarmEnabled
			// and have no setters of their own, so their names are refreshed here in addition to
			// the parameterless RefreshUI.
			set { CurrentPOSConnectionSettings.AlarmEnabled = value ; SetDirty() ; RefreshUI() ; RefreshUI("POSAlarmTriggerEnabled") ; RefreshUI("POSOutputRelayAvailable") ; }
		}

		public int POSAlarmDwellTime
		{
			get { return CurrentPOSConnectionSettings.AlarmDwellTime ; }
			set { CurrentPOSConnectionSettings.AlarmDwellTime = value ; SetDirty() ; }
		}

		public bool POSOutputRelayAvailable
		{
#pragma warning disable CA1062 // Validate arguments of public methods
			// True only when the alarm is enabled and at least one DIO device has an output name.
			// For example, devices with 0 and 2 outputs give true, and devices with 0 and 0
			// outputs give false.
			get { return POSAlarmEnabled && settings.RelaysAlarms.DIODevices.Any(d => d.OutputNames.Count > 0) ; }
#pragma warning restore CA1062 // Validate arguments of public methods
		}
		public ObservableCollection<POSAlarmRelayItem> POSAlarmRelayItems { get => posAlarmRelayItems; }

		public POSAlarmRelayItem SelectedPOSAlarmRelayItem
		{
			get { return selectedPOSAlarmRelayItem ; }
			// A null value clears the selection but leaves AlarmOutputRelay unchanged and does not
			// mark the settings dirty. A non-null item's Index becomes the relay, and
			// POSAlarmTriggerEnabled depends on that relay, so it is refreshed.
			set { this.RaiseAndSetIfChanged(ref selectedPOSAlarmRelayItem, value) ; if (value != null) { CurrentPOSConnectionSettings.AlarmOutputRelay = value.Index ; SetDirty() ; RefreshUI("POSAlarmTriggerEnabled"); } }
		}

		public int POSAlarmTriggerIndex
		{
			// Maps the boolean to a combo index: 0 means pulsed and any other index means not
			// pulsed. Setting 2 therefore stores false, which reads back as 1.
			get { return CurrentPOSConnectionSettings.AlarmPulsed ? 0 : 1 ; }
			set { CurrentPOSConnectionSettings.AlarmPulsed = value == 0 ; SetDirty() ; }
		}

		public bool POSAlarmTriggerEnabled
		{
			// A relay value of 0 keeps the trigger choice disabled even while the alarm is
			// enabled.
			get { return CurrentPOSConnectionSettings.AlarmEnabled && CurrentPOSConnectionSettings.AlarmOutputRelay > 0 ; }
		}

		public int POSMaxLiveScroll
		{
			get { return settings.Data.POSMaxLiveScroll ; }
			set { settings.Data.POSMaxLiveScroll = value ; SetDirty() ; }
		}

		public int POSPurgeMethodIndex
		{
			get { return (int)settings.Data.POSPurgeMethod ; }
			// The index is cast directly to the enum, and both purge visibility flags are derived
			// from the method, so both are refreshed.
			set { settings.Data.POSPurgeMethod = (EnumPOSPurgeMethodType)value ; SetDirty() ; RefreshUI("POSPurgeByRecordsOfStorage") ; RefreshUI("POSPurgeByDaysOfStorage") ; }
		}

		public int POSRecordsOfStorage
		{
			get { return settings.Data.POSRecordsOfStorage ; }
			set { settings.Data.POSRecordsOfStorage = value ; SetDirty() ; }
		}

		public int POSDaysOfStorage
		{
			get { return settings.Data.POSDaysOfStorage ; }
			set { settings.Data.POSDaysOfStorage = value ; SetDirty() ; }
		}

		public bool POSPurgeByRecordsOfStorage
		{
			get { return settings.Data.POSPurgeMethod == EnumPOSPurgeMethodType.Records ; }
		}

		public bool POSPurgeByDaysOfStorage
		{
			get { return settings.Data.POSPurgeMethod == EnumPOSPurgeMethodType.Days ; }
		}

		public int POSSearchHistoryItems
		{
			get { return settings.Data.POSSearchHistoryItems ; }
			set { settings.Data.POSSearchHistoryItems = value ; SetDirty() ; }
		}

		public bool POSCurrencyFormatAvailable
		{
			// Available only when the server version compares strictly greater than the version
			// string in the code. An equal version gives false.
			get { return new VigilVersion(caps.ServerVersion).CompareTo("12.60.0100") > 0 ; }
		}

		public ObservableCollection<POSCurrencySymbolItem> POSCurrencySymbolItems { get => posCurrencySymbolItems; }

		public POSCurrencySymbolItem SelectedPOSCurrencySymbolItem
		{
#pragma warning disable CA1062 // Validate arguments of public methods
			// An empty list gives null. Otherwise the item matching the stored symbol is returned,
			// or the first item when none matches, so the shown selection can differ from the
			// stored symbol until the user picks one.
			get { return posCurrencySymbolItems.Count > 0 ? posCurrencySymbolItems.FirstOrDefault(i => i.Symbol == settings.Data.POSCurrencySymbol) ?? posCurrencySymbolItems.First() : null ; }
#pragma warning restore CA1062 // Validate arguments of public methods
			// A null selection stores an empty string rather than null.
			set { settings.Data.POSCurrencySymbol = value?.Symbol ?? "" ; SetDirty() ; }
		}

		public bool POSEmailEnabled
		{
			get { return settings.Data.POSEmailSettings.Enabled ; }
			// Turning email on opens the POS email settings dialog with true. Turning it off opens
			// nothing.
			set { settings.Data.POSEmailSettings.Enabled = value ; SetDirty() ; RefreshUI() ; if (value) ShowPOSEmailSettings(true) ; }
		}

		public int POSEmailFrequency
		{
			get { return settings.Data.POSEmailFrequency ; }
			set { settings.Data.POSEmailFrequency = value ; SetDirty() ; }
		}

		public bool POSExternalSourceEnabled
		{
			get { return settings.Data.POSExternalSourceEnabled ; }
			set { settings.Data.POSExternalSourceEnabled = value ; SetDirty() ; RefreshUI() ; }
		}

		public ObservableCollection<POSIgnoreFieldItem> POSIgnoreFieldItems { get => posIgnoreFieldItems; }

		public POSIgnoreFieldItem SelectedPOSIgnoreFieldItem
		{
			get { return selectedPOSIgnoreFieldItem ; }
			// Changing the selection never marks the settings dirty. It only refreshes
			// CanEditPOSIgnoreField.
			set { this.RaiseAndSetIfChanged(ref selectedPOSIgnoreFieldItem, value) ; RefreshUI("CanEditPOSIgnoreField") ; }
		}

		public bool CanEditPOSIgnoreField
		{
			get { return selectedPOSIgnoreFieldItem != null ; }
		}

		public bool MaxVAANPRDaysEnabled
		{
			get { return settings.Data.MaxVAANPRDaysEnabled ; }
			set { settings.Data.MaxVAANPRDaysEnabled = value ; RefreshUI() ; SetDirty() ; }
		}

		public int MaxVAANPRDays
		{
			get { return settings.Data.MaxVAANPRDays ; }
			set { settings.Data.MaxVAANPRDays = value ; SetDirty() ; }
		}

		public bool MaxVAFaceDaysEnabled
		{
			get { return settings.Data.MaxVAFaceDaysEnabled ; }
			set { settings.Data.MaxVAFaceDaysEnabled = value ; RefreshUI() ; SetDirty() ; }
		}

		public int MaxVAFaceDays
		{
			get { return settings.Data.MaxVAFaceDays ; }
			set { settings.Data.MaxVAFaceDays = value ; SetDirty() ; }
		}

		public bool MaxVADemoDaysEnabled
		{
			get { return settings.Data.MaxVADemoDaysEnabled ; }
			set { settings.Data.MaxVADemoDaysEnabled = value ; RefreshUI() ; SetDirty() ; }
		}

		public int MaxVADemoDays
		{
			get { return settings.Data.MaxVADemoDays ; }
			set { settings.Data.MaxVADemoDays = value ; SetDirty() ; }
		}

		/// <summary>
		/// Live video is paused while the dialog is open and resumed afterwards whatever the
		/// result. PriorityCameras is replaced only on OK.
		/// </summary>
		public async void OnPriorityCameraSettings()
		{
			VideoPaused = true ;

			// The dialog receives the current priority cameras together with the camera setup, the
			// server and the video FPS limit.
			POSPriorityCamerasWindowViewModel dialogViewModel = new(settings.Data.PriorityCameras, settings.CameraSetup, server, VideoMaxFPS) ;
			
			await ShowDialog(dialogViewModel) ;

			if (dialogViewModel.OK)
			{
				settings.Data.PriorityCameras = dialogViewModel.PriorityCameras ;
				SetDirty() ;
			}

			VideoPaused = false ;
		}

		public async void OnPOSFilterSettings()
		{
			// Edits the alarm filter of the current POS connection. The final false is what
			// separates this from OnPOSEmailFilterSettings, which passes true and edits the single
			// email filter in settings.Data.
			POSFilterWindowViewModel dialogViewModel = new(CurrentPOSConnectionSettings.AlarmFilter, VigilLocalization.GetString("IDS_POS_ALARM_FILTERS", "POS/ATM Alarm Filters"), false) ;

			await ShowDialog(dialogViewModel) ;

			if (dialogViewModel.OK)
			{
				CurrentPOSConnectionSettings.AlarmFilter = dialogViewModel.Settings ; SetDirty() ;
			}
		}

		public void OnPOSEmailSettings()
		{
			ShowPOSEmailSettings(false) ;
		}

		public async void OnPOSEmailFilterSettings()
		{
			POSFilterWindowViewModel dialogViewModel = new(settings.Data.POSEmailFilter, VigilLocalization.GetString("IDS_POS_EMAIL_FILTER_OPTIONS", "Data Email Notification Filters"), true) ;

			await ShowDialog(dialogViewModel) ;

			if (dialogViewModel.OK)
			{
				settings.Data.POSEmailFilter = dialogViewModel.Settings ; SetDirty() ;
			}
		}

		public void OnAddPOSIgnoreField()
		{
			// Null tells EditPOSIgnoreField to add a new entry instead of editing one.
			EditPOSIgnoreField(null) ;
		}

		public void OnEditPOSIgnoreField()
		{
			EditSelectedPOSIgnoreFieldItem() ;
		}

		public void OnDeletePOSIgnoreField()
		{
			if (selectedPOSIgnoreFieldItem != null)
			{
				// Removes the entry from both the settings list (by its text) and the grid
				// collection so the two stay in step.
				settings.Data.POSIgnoreFields.Remove(selectedPOSIgnoreFieldItem.POSIgnoreText) ; posIgnoreFieldItems.Remove(selectedPOSIgnoreFieldItem) ; SetDirty() ;
			}
		}

		public async void OnPOSLoggingPath()
		{
			// Splits the trimmed path at its last separator, using the separator reported in caps
			// rather than the local one. With "\", "C:\logs\pos.log" gives directory "C:\logs\"
			// (trailing separator kept) and file name "pos.log". A path with no separator gives
			// two empty strings.
			string datumPath = POSLoggingPath.Trim();
			
			// Determine initial directory and filename separately
			string initialDirectory = datumPath.Contains(caps.DirectorySeparator) 
				? datumPath.Substring(0, datumPath.LastIndexOf(caps.DirectorySeparator) + 1) 
				: "";
			
			string defaultFileName = datumPath.Contains(caps.DirectorySeparator) 
				? datumPath[(datumPath.LastIndexOf(caps.DirectorySeparator) + 1)..] 
				: "";
			
			FileSystemBrowserWindowViewModel dialogViewModel = new(true, initialDirectory, defaultFileName, "log", caps, server) ;

			await ShowDialog(dialogViewModel) ;
			
			if (dialogViewModel.OK)
			{
				// The directory and file name are joined with no separator inserted between them.
				POSLoggingPath = dialogViewModel.CurrentPath + dialogViewModel.FileNameWithExtension ;
			}
		}
		#endregion
		
		#region Email tab
		/// <summary>
		/// Flattens the input names of all DIO devices in device order, so a recipient's DIOInput
		/// is read as an index into this flat list. Each access builds a new list.
		/// </summary>
		public List<string> DigitalInputNames
		{
			get
			{
				List<string> names = [] ;

#pragma warning disable CA1062 // Validate arguments of public methods
				foreach (VigilDIODevice device in settings.RelaysAlarms.DIODevices)
					names.AddRange(device.InputNames) ;
#pragma warning restore CA1062 // Validate arguments of public methods
				
				return names ; 
			}
		}
		
		/// <summary>
		/// Clears both grid collections before refilling them, so repeated calls after each edit do
		/// not duplicate rows.
		/// </summary>
		private void InitializeEmailOverview()
		{
			emailMasterListGridItems.Clear() ;
			
			foreach (string address in settings.EmailOverview.EmailMasterList)
			{
				emailMasterListGridItems.Add(new EmailMasterListGridItem() { Address = address });
			}

			emailRecipientGridItems.Clear() ;

			// Looked up once, outside the loop, and used as the tooltip on every row whose feature
			// is off.
			string underlyingFeatureNotEnabled = VigilLocalization.GetString("IDS_FEATURE_OR_EMAIL_NOT_ENABLED", "The feature or emailing from the feature is not enabled.") ;

#pragma warning disable CA1062 // Validate arguments of public methods
			foreach (VigilEmailRecipient recipient in settings.EmailOverview.EmailRecipients)
			{
				bool isFeatureEnabled = GetUnderlyingFeatureEnalbed(recipient) ;

				// Out-of-range camera or input indices and unknown V-POS keys produce empty
				// strings instead of exceptions.
				EmailRecipientGridItem item = new()
				{
					Settings        = recipient,
					NotificationType = GetEmailNotificationTypeString(recipient.NotificationType),
					RecipientType    = GetEmailRecipientTypeString(recipient.RecipientType),
					Address          = recipient.Address,
					Camera           = recipient.Camera >= 0 && recipient.Camera < settings.CameraSetup.CameraSettings.Count ? settings.CameraSetup.CameraSettings[recipient.Camera].Name : "",
					DigitalInput     = recipient.DIOInput >= 0 && recipient.DIOInput < DigitalInputNames.Count              ? DigitalInputNames[recipient.DIOInput] : "",
					VPOSException    = caps.VPOSExceptions.ContainsKey(recipient.VPOSException)     ? caps.VPOSExceptions[recipient.VPOSException]  : "",
					VPOSEventFlag    = caps.VPOSAlarmFlags.ContainsKey(recipient.VPOSAlarmFlag)     ? caps.VPOSAlarmFlags[recipient.VPOSAlarmFlag]  : "",
					AnalyticRule     = GetAnaltyicRuleName(recipient.Camera, recipient.VARule),
					IsFeatureEnabled = isFeatureEnabled,
					TipInfo          = isFeatureEnabled ? null : underlyingFeatureNotEnabled
				} ;
				
				// Edits made through a row raise Updated, which marks the settings dirty through
				// Notification_Updated.
				item.Updated += Notification_Updated ;
				
				emailRecipientGridItems.Add(item) ;
			}
#pragma warning restore CA1062 // Validate arguments of public methods
		}

		/// <summary>
		/// For servers at or below the version string in the code, every recipient counts as
		/// enabled. Otherwise it checks that the source feature and its email option are both on.
		/// Out-of-range indices and types not listed in the switch give false.
		/// </summary>
		private bool GetUnderlyingFeatureEnalbed(VigilEmailRecipient recipient)
		{
			if (new VigilVersion(caps.ServerVersion).CompareTo("12.60.0100") <= 0)
			{
				return true ;
			}
			
			switch (recipient.NotificationType)
			{
				case EnumEmailNotificationType.VideoLoss:
					return recipient.Camera >= 0             &&
					       recipient.Camera < settings.CameraSetup.CameraSettings.Count &&
					       settings.CameraSetup.CameraSettings[recipient.Camera].VideoLossSettings.EmailSettings.Enabled ;
				case EnumEmailNotificationType.VideoMotionAlarm:
					return (recipient.Camera >= 0 && recipient.Camera < settings.CameraSetup.CameraSettings.Count)
					    && settings.CameraSetup.CameraSettings[recipient.Camera].RecordingModeSettings.MotionAlarmSettings.AlarmAlertSettings.Enabled 
					    && settings.CameraSetup.CameraSettings[recipient.Camera].RecordingModeSettings.MotionAlarmSettings.AlarmAlertSettings.EmailSettings.Enabled ;
				case EnumEmailNotificationType.POSData:
					return settings.Data.POSEmailSettings.Enabled ;
				case EnumEmailNotificationType.DigitalInput:
					// The mail settings dictionary is keyed from 1 while DIOSettings is indexed
					// from 0, so input 0 looks up key 1.
					return recipient.DIOInput >= 0 && recipient.DIOInput < settings.RelaysAlarms.DIOSettings.Count &&
						   settings.RelaysAlarms.DIOSettings[recipient.DIOInput].DioEnabled &&
						   settings.RelaysAlarms.DIOMailSettings.TryGetValue(recipient.DIOInput+1, out VigilEmailSettings diomailsettings) &&
						   diomailsettings.Enabled ;
				case EnumEmailNotificationType.VPOSException:
					return caps.VPOSExceptionsEmailEnabled.TryGetValue(recipient.VPOSException, out bool exceptionEnabled) && exceptionEnabled ;
				case EnumEmailNotificationType.VideoAnalytics:
					if (recipient.Camera >= 0 && recipient.Camera < settings.CameraSetup.CameraSettings.Count)
					{
						VigilAnalyticRule rule = settings.CameraSetup.CameraSettings[recipient.Camera].AnalyticRules.FirstOrDefault(r => r.ID == recipient.VARule) ;
						// The property pattern needs a non-null rule with the rule, its alarm
						// alert and the alert's email all enabled. A rule ID with no match yields
						// null and so false.
						return rule is { Enabled: true, AlarmAlertSettings: { Enabled: true, EmailSettings.Enabled: true } } ;
					}
					return false ;
				case EnumEmailNotificationType.EmployeeExceptions:
					return caps.EmployeeExceptionsMailEnabled ;
				case EnumEmailNotificationType.VPOSAlarmFlag:
					return caps.VPOSAlarmFlagsEmailEnabled.TryGetValue(recipient.VPOSAlarmFlag, out bool flagEnabled) && flagEnabled ;
				case EnumEmailNotificationType.ScheduledStillshots:
#pragma warning disable CA1062 // Validate arguments of public methods
					return settings.ServerSettings.ScheduledStillShotsSettings.EmailSettings.Enabled ;
#pragma warning restore CA1062 // Validate arguments of public methods
			}
			return false ;
		}
		
		/// <summary>
		/// Returns an empty string when the camera index is out of range or no rule on that camera
		/// has the ID.
		/// </summary>
		private string GetAnaltyicRuleName(int camera, int ruleId)
		{
			if (camera >= 0 && camera < settings.CameraSetup.CameraSettings.Count)
			{
				VigilAnalyticRule rule = settings.CameraSetup.CameraSettings[camera].AnalyticRules.FirstOrDefault(r => r.ID == ruleId) ;
				
				if (rule != null)
					return rule.Name ;
			}
			return "" ;
		}

		/// <summary>
		/// Only senders that are EmailRecipientGridItem mark the settings dirty.
		/// </summary>
		private void Notification_Updated(object sender, EventArgs e) 
		{
			if (sender is EmailRecipientGridItem) SetDirty() ;
		}

		/// <summary>
		/// Values not listed map to the localized "Unknown". GetEmailRecipientTypeString likewise
		/// shows "To" for anything other than CC and BCC.
		/// </summary>
		private static string GetEmailNotificationTypeString(EnumEmailNotificationType type)
		{
			return type switch
			{
				EnumEmailNotificationType.VideoLoss           => VigilLocalization.GetString("IDS_VIDEO_LOSS", "Video Loss"),
				EnumEmailNotificationType.VideoMotionAlarm    => VigilLocalization.GetString("IDS_MOTION_ALARM", "Video Motion Alarm"),
				EnumEmailNotificationType.POSData             => VigilLocalization.GetString("IDS_POSDATA", "POS/ATM Data"),
				EnumEmailNotificationType.DigitalInput        => VigilLocalization.GetString("IDS_DIGITAL_INPUT", "Digital Input"),
				EnumEmailNotificationType.VPOSException       => VigilLocalization.GetString("IDS_VPOS_EXCEPTION", "V-POS Exception"),
				EnumEmailNotificationType.VideoAnalytics      => VigilLocalization.GetString("IDS_MOTION_ANALYTICS", "Video Analytics"),
				EnumEmailNotificationType.EmployeeExceptions  => VigilLocalization.GetString("IDS_EMPLOYEE_EXCEPTIONS", "Employee Exceptions"),
				EnumEmailNotificationType.VPOSAlarmFlag       => VigilLocalization.GetString("IDS_VPOS_EVENT_FLAG", "V-POS Event Flag"),
				EnumEmailNotificationType.ScheduledStillshots => VigilLocalization.GetString("IDS_SCHEDULED_STILL_SHOTS", "Scheduled Still Shots"),
				_                                             => VigilLocalization.GetString("IDS_UNKNOWN", "Unknown")
			};
		}
		
		private static string GetEmailRecipientTypeString(EnumEmailRecipientType type)
		{
			return type switch
			{
				EnumEmailRecipientType.CC  => VigilLocalization.GetString("IDS_EC_CC_RECIPIENT", "CC"),
				EnumEmailRecipientType.BCC => VigilLocalization.GetString("IDS_EC_BCC_RECIPIENT", "BCC"),
				_                          => VigilLocalization.GetString("IDS_EC_RECIPIENT", "To")
			};
		}
		
		/// <summary>
		/// An unchanged address returns without marking dirty. An address already in the master
		/// list shows a message and changes nothing.
		/// </summary>
		public async void EditSelectedEmailMasterListItem()
		{
			if (selectedEmailMasterListItem != null)
			{
				string original = selectedEmailMasterListItem.Address ;

				EmailAddressWindowViewModel dialogViewModel = new(original) ;

				await ShowDialog(dialogViewModel) ;

				if (dialogViewModel.OK)
				{
					if (dialogViewModel.Address == original) return ;
					
					if (settings.EmailOverview.EmailMasterList.Contains(dialogViewModel.Address))
					{
						await Prompt(VigilLocalization.GetString("IDS_EMAILALREADYEXISTS", "The email address entered already exists."), null, VigilMessageBox.Icon.Information, VigilMessageBox.Buttons.OK) ;
						return ;
					}
					
					// Note that a user can edit/change the email master list address of an existing recipient but, in that case, we'll consider that
					// the old email is being removed and probably a new one gets added so we will deal with it accordingly upon save.
					settings.EmailOverview.EmailMasterList.Remove(original) ;
					// The old address is removed and the new one added rather than replaced in
					// place.
					settings.EmailOverview.EmailMasterList.Add(dialogViewModel.Address) ;

#pragma warning disable CA1062 // Validate arguments of public methods
					// Every recipient using the old address is switched to the new one, so
					// recipients are never left pointing at an address that is no longer in the
					// master list.
					foreach (VigilEmailRecipient recipient in settings.EmailOverview.EmailRecipients)
					{
						if (recipient.Address == original)
							recipient.Address = dialogViewModel.Address ;
					}
#pragma warning restore CA1062 // Validate arguments of public methods
					
					SetDirty() ;
					// The grids are rebuilt so both the master list and the recipient rows show
					// the new address.
					InitializeEmailOverview();
				}
			}
		}
		
		public void EditSelectedEmailRecipientItem()
		{
			if (selectedEmailRecipientItem != null)
			{
				// Passes the existing recipient object. EditEmailRecipientItem treats null as
				// adding a new recipient.
				EditEmailRecipientItem(selectedEmailRecipientItem?.Settings) ;
			}
		}
		
		/// <summary>
		/// Requires a non-empty master list, because a recipient must pick its address from it.
		/// </summary>
		public async void EditEmailRecipientItem(VigilEmailRecipient recipient)
		{
			if (settings.EmailOverview.EmailMasterList.Count == 0)
			{
				await Prompt(VigilLocalization.GetString("IDS_ADD_EMAIL_TO_MASTER_LIST", "Please add an email address to the Email Address Master List first."), null, VigilMessageBox.Icon.Information, VigilMessageBox.Buttons.OK) ;
				return ;
			}

			EmailRecipientWindowViewModel dialogViewModel = new(recipient, settings, caps) ;

			await ShowDialog(dialogViewModel) ;

			if (dialogViewModel.OK)
			{
				if (recipient != null)
				{
					// An edit is stored as remove-then-add: the old object leaves the list and the
					// dialog's Settings is appended. With a null recipient this is a plain add.
					settings.EmailOverview.EmailRecipients.Remove(recipient) ;
				}
				
				settings.EmailOverview.EmailRecipients.Add(dialogViewModel.Settings) ;

				SetDirty();
				InitializeEmailOverview();
			}
		}

		/// <summary>
		/// Shows a busy indicator whose cancel task cancels the token source, and closes it on both
		/// the success and exception paths.
		/// </summary>
		public async void OnGetGmailAccessToken()
		{
			try
			{
				using CancellationTokenSource cts = new() ;
				
				ShowBusy(VigilLocalization.GetString("IDS_RETRIEVE_GMAIL_ACCESS_TOKEN", "Please wait while we retrieve your Gmail access token.", false, true), new Task(cts.Cancel)) ;
							
				// The client ID and secret are the values SMTPUser and SMTPPassword write while
				// Google OAuth2 mode is active.
				string? token = await GoogleAuthUtil.GetGmailAccessToken(settings.EmailOverview.GoogleClientID, settings.EmailOverview.GoogleClientSecret, cts.Token) ;

				CloseBusy() ;
				
				// After a cancel, any returned token is discarded and no message is shown.
				if (!cts.IsCancellationRequested)
				{
					if (!string.IsNullOrEmpty(token))
					{
						// The returned token is stored as the refresh token, which is what
						// CanTestEmail checks.
						settings.EmailOverview.GoogleRefreshToken = token ;
						await Prompt(VigilLocalization.GetString("IDS_RETRIEVE_ACCESS_TOKEN_SUCCESS", "Access token has been retrieved."), null, VigilMessageBox.Icon.Information, VigilMessageBox.Buttons.OK) ;
						RefreshOutGoingEmailConfigurationUIs() ;
						SetDirty() ;
					}
					else
					{
						await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_RETRIEVE_GMAIL_ACCESS_TOKEN", "Failed to retrieve Gmail access token. Please check your Client ID and Client Secret and try again."), null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.OK) ;
					}
				}
			}
			catch (Exception ex)
			{
				CloseBusy() ;
				// The exception message is appended after a blank line to the same localized
				// failure text used for an empty token.
				await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_RETRIEVE_GMAIL_ACCESS_TOKEN", "Failed to retrieve Gmail access token. Please check your Client ID and Client Secret and try again.") + Environment.NewLine + Environment.NewLine + VigilLocalization.GetString("IDS_DETAILS", "Details") + ": " + ex.Message, null, VigilMessageBox.Icon.Error, VigilMessageBox.Buttons.OK) ;
			}
		}

		public bool CanTestEmail
		{
			get
			{
				// Reduces to: testing is allowed unless Google OAuth2 mode is active and has no
				// refresh token yet.
				return (GoogleOAuth2SMTPEnabled && !string.IsNullOrEmpty(settings.EmailOverview.GoogleRefreshToken)) || !GoogleOAuth2SMTPEnabled ;
			}
		}

		public bool IsGetAccessTokenButtonVisible
		{
			get { return GoogleOAuth2SMTPEnabled ; }
		}

		public string SMTPServerLocation
		{
			get { return settings.EmailOverview.SMTPServerLocation ; }
			set { settings.EmailOverview.SMTPServerLocation = value ; SetDirty() ; }
		}

		public int SMTPPort
		{
			get { return settings.EmailOverview.SMTPPort ; }
			set { settings.EmailOverview.SMTPPort = value ; RefreshUI() ; SetDirty() ; }
		}

		public bool SMTPSSLRequired
		{
			get { return settings.EmailOverview.SMTPSSLRequired ; }
			// SSL and TLS are mutually exclusive. Turning SSL on clears TLS, while turning it off
			// leaves TLS unchanged. TLS is refreshed in either case.
			set { settings.EmailOverview.SMTPSSLRequired = value ; if (value) settings.EmailOverview.SMTPTLSRequired = false ; RefreshUI("SMTPTLSRequired") ; SetDirty() ; }
		}

		public bool SMTPTLSRequired
		{
			get { return settings.EmailOverview.SMTPTLSRequired ; }
			// Mirror of SMTPSSLRequired, but SSL is cleared and refreshed only when TLS is turned
			// on.
			set { settings.EmailOverview.SMTPTLSRequired = value ; if (value) { settings.EmailOverview.SMTPSSLRequired = false ; RefreshUI("SMTPSSLRequired") ; } SetDirty() ; }
		}

		public bool SMTPAuthenticationRequired
		{
			get { return settings.EmailOverview.SMTPAuthenticationRequired ; }
			set { settings.EmailOverview.SMTPAuthenticationRequired = value ; SetDirty() ; RefreshUI() ; }
		}

		public string SMTPUser
		{
			// One pair of fields serves three modes: Basic maps to the SMTP user, Google to its
			// client ID, and Outlook to its client ID. With no mode matched, the getter returns an
			// empty string, and the setter discards the value but still marks the settings dirty.
			get { return BasicSMTPEnabled ? settings.EmailOverview.SMTPUser : GoogleOAuth2SMTPEnabled ? settings.EmailOverview.GoogleClientID : OutlookOAuth2SMTPEnabled ? settings.EmailOverview.OutlookClientID : "" ; }
			set { if (BasicSMTPEnabled) settings.EmailOverview.SMTPUser = value ; else if (GoogleOAuth2SMTPEnabled) settings.EmailOverview.GoogleClientID = value ; else if (OutlookOAuth2SMTPEnabled) settings.EmailOverview.OutlookClientID = value ; SetDirty() ; }
		}

		public string SMTPPassword
		{
			// Same routing as SMTPUser, applied to the password and the client secrets.
			get { return BasicSMTPEnabled ? settings.EmailOverview.SMTPPassword : GoogleOAuth2SMTPEnabled ? settings.EmailOverview.GoogleClientSecret : OutlookOAuth2SMTPEnabled ? settings.EmailOverview.OutlookClientSecret : "" ; }
			set { if (BasicSMTPEnabled) settings.EmailOverview.SMTPPassword = value ; else if (GoogleOAuth2SMTPEnabled) settings.EmailOverview.GoogleClientSecret = value ; else if (OutlookOAuth2SMTPEnabled) settings.EmailOverview.OutlookClientSecret = value ; SetDirty() ; }
		}

		public string SMTPTenantID
		{
			get { return settings.EmailOverview.OutlookTenantID ; }
			set { settings.EmailOverview.OutlookTenantID = value ; SetDirty() ; }
		}

		public string DefaultEmailFriendlyName
		{
			get { return settings.EmailOverview.DefaultEmailFriendlyName ; }
			set { settings.EmailOverview.DefaultEmailFriendlyName = value ; SetDirty() ; }
		}

		public string DefaultEmailAddress
		{
			get { return settings.EmailOverview.DefaultEmailAddress ; }
			set { settings.EmailOverview.DefaultEmailAddress = value ; SetDirty() ; }
		}

		public bool EmailAlertsEnabled
		{
			get { return settings.EmailOverview.EmailAlertsEnabled ; }
			set { settings.EmailOverview.EmailAlertsEnabled = value ; SetDirty() ; RefreshUI() ; }
		}

		public bool BasicSMTPEnabled
		{
			get { return settings.EmailOverview.SMTPAuthType == VigilEmailSMTPAuthType.Basic ; }
			// Setting false does nothing. On true, each field is reassigned through its own
			// setter, which now routes to the basic SMTP fields, and then the outgoing email UI is
			// refreshed.
			set { if (value) { settings.EmailOverview.SMTPAuthType = VigilEmailSMTPAuthType.Basic ; SMTPServerLocation = settings.EmailOverview.SMTPServerLocation ; SMTPUser = settings.EmailOverview.SMTPUser ; SMTPPassword = settings.EmailOverview.SMTPPassword ; SetDirty() ; RefreshOutGoingEmailConfigurationUIs() ; } }
		}
		#endregion
	}
}

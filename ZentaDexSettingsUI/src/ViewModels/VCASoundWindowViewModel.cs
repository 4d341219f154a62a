/*
 * Manages the sound files stored for one channel on a VCA device, with every call going through
 * ZentaDexService using the ip, user, password and channel given at construction. Each action
 * follows the same pattern. It shows a busy indicator, awaits the server call, closes the
 * indicator and reports failure or success in a prompt. The file list is reloaded after a create,
 * delete or upload, and these actions also set filesUpdated, which OnClose returns as OK. The
 * ten-file limit is checked against the count of the loaded list.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Vigil.Avalonia;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;
using ZentaDex.Settings.Support;
using ReactiveUI;
using System.Collections.ObjectModel;
using System.IO;
using static Vigil.Avalonia.VigilMessageBox;

namespace ZentaDex.Settings.UI.ViewModels;

public class VCASoundWindowViewModel : ViewModelBase
{
	readonly string ip;
	readonly string user;
	readonly string password;
	readonly int channel;
	readonly ZentaDexService server;

	public VCASoundWindowViewModel(string ip, string user, string password, int channel, ZentaDexService server)
	{
		this.ip = ip;
		this.user = user;
		this.password = password;
		this.channel = channel;
		this.server = server;

		// RefreshFiles is async void and is not awaited, so the constructor returns while the list
		// is still loading.
		RefreshFiles();
	}

	async void RefreshFiles()
	{
		// The list is cleared before the request, so after a failed load it stays empty and
		// NumFilesText reads 0/10.
		fileItems.Clear();
		ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait"));
		var files = await server.GetVCASoundFiles(ip, user, password, channel);
		CloseBusy();
		if (files == null)
		{
			await Prompt(VigilLocalization.GetString("IDS_FAIL_RETRIEVE_SOUND_FILES", "Failed to retrieve sound files."));
			return;
		}
		foreach (string file in files)
		{
			fileItems.Add(new FileItem() { Name = file });
		}
		RefreshUI(nameof(NumFilesText));
	}

	async void CreateAudio()
	{
		// Trimming writes back through the setters, so the view shows the trimmed values and
		// whitespace-only input fails the empty checks below.
		Title = Title.Trim();
		Text = Text.Trim();
		if (fileItems.Count >= 10)
		{
			await Prompt(VigilLocalization.GetString("IDS_MAX_NUM_SOUND_FILES_REACHED", "The maximum number of sound files has been reached."), null, Icon.DialogInformation);
			return;
		}
		if (string.IsNullOrEmpty(Title))
		{
			await Prompt(VigilLocalization.GetString("IDS_PLEASE_SPECIFY_TITLE", "Please specify a title."), null, Icon.DialogInformation);
			return;
		}
		if (string.IsNullOrEmpty(Text))
		{
			await Prompt(VigilLocalization.GetString("IDS_PLEASE_SPECIFY_SOME_TEXT", "Please specify some text."), null, Icon.DialogInformation);
			return;
		}
		// Each listed character, including space, becomes an underscore in the name sent to the
		// server, so the title "Door alarm?" becomes "Door_alarm_"; the untrimmed Text is sent
		// unchanged.
		string file = Title;
		char[] chs_remove = {'?', '*', '|', ':', '"', '<', '>', '\\', '/', ' '};
		foreach (var ch in chs_remove)
			file = file.Replace(ch, '_');
		ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait"));
		bool success = await server.VCATextToAudio(ip, user, password, channel, file, Text);
		CloseBusy();
		if (!success)
		{
			await Prompt(VigilLocalization.GetString("IDS_FAIL_CREATE_SOUND_FILE", "Failed to create sound file."));
			return;
		}
		await Prompt(VigilLocalization.GetString("IDS_SOUND_FILE_CREATED", "The sound file has been created."), null, Icon.DialogInformation);
		Title = "";
		Text = "";
		// The reload is not awaited, so filesUpdated is set before the new list arrives.
		RefreshFiles();
		filesUpdated = true;
	}

	async void PlayFileCamera()
	{
		if (SelectedFileItem == null)
			return;
		ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait"));
		bool success = await server.PlayVCASoundFile(ip, user, password, channel, SelectedFileItem.Name);
		CloseBusy();
		if (!success)
		{
			await Prompt(VigilLocalization.GetString("IDS_FAIL_PLAY_SOUND_FILE", "Failed to play sound file."));
			return;
		}
	}

	/// <summary>
	/// Downloads the selected file to a temporary path and plays it locally. Any exception is
	/// swallowed, and the failure prompt depends only on the value success last held.
	/// </summary>
	public async void PlayFileLocal()
	{
		if (SelectedFileItem == null)
			return;
		ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait"));
		bool success = false;
		try
		{
			string file = Path.GetTempFileName();
			success = await server.DownloadVCASoundFile(ip, user, password, channel, SelectedFileItem.Name, file);
			if (success)
			{
				UpdateBusy(VigilLocalization.GetString("IDS_PLAYING", "Playing"));
				await PlatformUtil.PlayAudio(file);
				// The temporary file is removed only after playback finishes.
				File.Delete(file);
			}
		}
		catch
		{
		}
		CloseBusy();
		if (!success)
		{
			await Prompt(VigilLocalization.GetString("IDS_FAIL_PLAY_SOUND_FILE", "Failed to play sound file."));
			return;
		}
	}

	async void DownloadFile()
	{
		if (SelectedFileItem == null)
			return;
		// An empty or null path means the save dialog was cancelled, and then nothing is
		// downloaded.
		string file = await PromptSaveFile(VigilLocalization.GetString("IDS_SAVE_FILE", "Save File"), SelectedFileItem.Name, "wav", VigilLocalization.GetString("IDS_SOUND_FILE", "Wave File"));
		if (string.IsNullOrEmpty(file))
			return;
		ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait"));
		bool success = await server.DownloadVCASoundFile(ip, user, password, channel, SelectedFileItem.Name, file);
		CloseBusy();
		if (!success)
		{
			await Prompt(VigilLocalization.GetString("IDS_FAILED_DOWNLOAD_FILE", "Failed to download file."));
			return;
		}
		await Prompt(VigilLocalization.GetString("IDS_FILE_HAS_BEEN_DOWNLOADED", "The file has been downloaded."), null, Icon.DialogInformation);
	}

	public async void DeleteFile()
	{
		if (SelectedFileItem == null)
			return;
		// Anything but Yes in the confirmation dialog leaves the file in place.
		if (await Prompt(VigilLocalization.GetString("IDS_CONFIRM_DELETE_SELECTED_FILE", "Are you sure you want to delete the selected file?"), null, Icon.Question, Buttons.YesNo) != Result.Yes)
			return;
		ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait"));
		bool success = await server.DeleteVCASoundFile(ip, user, password, channel, SelectedFileItem.Name);
		CloseBusy();
		if (!success)
		{
			await Prompt(VigilLocalization.GetString("IDS_FAIL_DELETE_FILE", "Failed to delete file."));
			return;
		}
		await Prompt(VigilLocalization.GetString("IDS_FILE_DELETED", "The file has been deleted."), null, Icon.DialogInformation);
		RefreshFiles();
		filesUpdated = true;
	}

	/// <summary>
	/// Assigning changes no file on the device, so the list is not reloaded and filesUpdated stays
	/// unchanged.
	/// </summary>
	async void AssignFile()
	{
		if (SelectedFileItem == null)
			return;
		ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait"));
		bool success = await server.AssignVCAAlarmSound(ip, user, password, channel, SelectedFileItem.Name);
		CloseBusy();
		if (!success)
		{
			await Prompt(VigilLocalization.GetString("IDS_FAIL_ASSIGN_ALARM_SOUND", "Failed to assign alarm sound."));
			return;
		}
		await Prompt(VigilLocalization.GetString("IDS_ALARM_SOUND_ASSIGNED", "The alarm sound has been assigned."), null, Icon.DialogInformation);
	}

	async void UploadWave()
	{
		if (fileItems.Count >= 10)
		{
			await Prompt(VigilLocalization.GetString("IDS_MAX_NUM_SOUND_FILES_REACHED", "The maximum number of sound files has been reached."), null, Icon.DialogInformation);
			return;
		}
		var files = await PromptFiles(VigilLocalization.GetString("IDS_UPLOAD_WAVE_FILE", "Upload Wave File"), false, "wav", VigilLocalization.GetString("IDS_SOUND_FILE", "Wave File"));
		// Only the first chosen file is uploaded, and an empty selection returns quietly.
		if (files.Length == 0)
			return;
		ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait"));
		bool success = await server.UploadVCASoundFile(ip, user, password, channel, files[0]);
		CloseBusy();
		if (!success)
		{
			await Prompt(VigilLocalization.GetString("IDS_FAIL_UPLOAD_FILE", "Failed to upload file."));
			return;
		}
		await Prompt(VigilLocalization.GetString("IDS_FILE_UPLOADED", "The file has been uploaded."), null, Icon.DialogInformation);
		RefreshFiles();
		filesUpdated = true;
	}

	/// <summary>
	/// The voice model call takes no channel argument, and this method neither checks the ten-file
	/// limit nor reloads the list or sets filesUpdated.
	/// </summary>
	async void UploadVoiceModel()
	{
		var files = await PromptFiles(VigilLocalization.GetString("IDS_UPLOAD_VOICE_MODEL_FILE", "Upload Voice Model File"), false, "bin", VigilLocalization.GetString("IDS_BIN_FILE", "BIN File"));
		if (files.Length == 0)
			return;
		ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait"));
		bool success = await server.UploadVCAVoiceModelFile(ip, user, password, files[0]);
		CloseBusy();
		if (!success)
		{
			await Prompt(VigilLocalization.GetString("IDS_FAIL_UPLOAD_FILE", "Failed to upload file."));
			return;
		}
		await Prompt(VigilLocalization.GetString("IDS_FILE_UPLOADED", "The file has been uploaded."), null, Icon.DialogInformation);
	}

	string title = "";
	public string Title
	{
		get => title;
		set => this.RaiseAndSetIfChanged(ref title, value);
	}

	string text = "";
	public string Text
	{
		get => text;
		set => this.RaiseAndSetIfChanged(ref text, value);
	}

	public class FileItem
	{
		public string Name { get; set; } = "";
	}
	readonly ObservableCollection<FileItem> fileItems = new();
	FileItem? selectedFileItem;
	public ObservableCollection<FileItem> FileItems => fileItems;
	/// <summary>
	/// Raises CanEdit along with the selection, so the buttons that act on a file enable or disable
	/// as it changes.
	/// </summary>
	public FileItem? SelectedFileItem
	{
		get => selectedFileItem;
		set { this.RaiseAndSetIfChanged(ref selectedFileItem, value); RefreshUI(nameof(CanEdit)); }
	}
	/// <summary>
	/// Shows the loaded count against the fixed limit of ten, for example 3/10. It is raised from
	/// RefreshFiles after loading.
	/// </summary>
	public string NumFilesText => $"{fileItems.Count}/10";
	public bool CanEdit => selectedFileItem != null;
	/// <summary>
	/// These public wrappers are the entry points for the view. Each one starts an async void
	/// method without waiting for it to finish.
	/// </summary>
	public void OnCreate() { CreateAudio(); }
	public void OnPlayLocal() { PlayFileLocal(); }
	public void OnPlayCamera() { PlayFileCamera(); }
	public void OnDownload() { DownloadFile(); }
	public void OnDelete() { DeleteFile(); }
	public void OnAssign() { AssignFile(); }
	public void OnUploadWave() { UploadWave(); }
	public void OnUploadVoiceModel() { UploadVoiceModel(); }

	bool filesUpdated;
	/// <summary>
	/// OK is true only when a create, delete or upload succeeded while the window was open.
	/// </summary>
	public void OnClose()
	{
		OK = filesUpdated;
		Close();
	}
}

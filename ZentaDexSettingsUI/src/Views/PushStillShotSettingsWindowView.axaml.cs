/*
 * GUI class for the push still shot settings dialog.
 * Shows type selection, path, credentials, FTP timeout, update frequency,
 * and text overlay options. Includes a test button for the selected push mode.
 */

using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Vigil.Avalonia;
using Vigil.Avalonia.Controls;
using ZentaDex.Net;
using ZentaDex.Settings;
using ZentaDex.Settings.UI.ViewModels;

namespace ZentaDex.Settings.UI.Views;

/// <summary>
/// Code-behind for the push still shot dialog; all values and the Test, OK and Cancel actions come
/// through bindings in the XAML, so this class only loads the markup and keeps typed references to
/// the named controls.
/// </summary>
public partial class PushStillShotSettingsWindowView : VigilWindow
{
	#region Member Functions

	public PushStillShotSettingsWindowView()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Load must run before FindControl, since the names exist only once the XAML is loaded; a
	/// renamed control in the markup leaves its field null despite the null-forgiving operator.
	/// </summary>
	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
		ComboBoxType = this.FindControl<ComboBox>("ComboBoxType")!;
		TextBoxPath = this.FindControl<VigilTextBox>("TextBoxPath")!;
		TextBoxUsername = this.FindControl<VigilTextBox>("TextBoxUsername")!;
		TextBoxPassword = this.FindControl<VigilTextBox>("TextBoxPassword")!;
		NumericUpDownFTPTimeout = this.FindControl<NumericUpDown>("NumericUpDownFTPTimeout")!;
		NumericUpDownUpdateFrequency = this.FindControl<NumericUpDown>("NumericUpDownUpdateFrequency")!;
		CheckBoxOverlayText = this.FindControl<CheckBox>("CheckBoxOverlayText")!;
		CheckBoxAppendTimestamp = this.FindControl<CheckBox>("CheckBoxAppendTimestamp")!;
		ButtonTest = this.FindControl<Button>("ButtonTest")!;
		ButtonOK = this.FindControl<Button>("ButtonOK")!;
		ButtonCancel = this.FindControl<Button>("ButtonCancel")!;
	}

	#endregion
}

using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views {
/// <summary>
/// Code-behind for the caption settings dialog; the bound view model supplies SmallFont, offsets
/// and the OnDefault, OnOK and OnCancel commands.
/// </summary>
public class OSDCaptionSettingsWindowView : VigilWindow {
	/// <summary>
	/// Control fields stay null if loadXaml is false or the name isn't found.
	/// </summary>
	public void InitializeComponent(bool loadXaml = true, bool attachDevTools = true)
	{
		if (loadXaml)
		{
			AvaloniaXamlLoader.Load(this);
		}
		var nameScope = this.FindNameScope();
		RadioButtonSmallFont = (RadioButton?)nameScope?.Find("RadioButtonSmallFont");
		RadioButtonNotSmallFont = (RadioButton?)nameScope?.Find("RadioButtonNotSmallFont");
		CheckBoxTransparent = (CheckBox?)nameScope?.Find("CheckBoxTransparent");
		CheckBoxInvertColor = (CheckBox?)nameScope?.Find("CheckBoxInvertColor");
		CheckBoxShowCameraName = (CheckBox?)nameScope?.Find("CheckBoxShowCameraName");
		NumericUpDownCameraNameOffsetX = (NumericUpDown?)nameScope?.Find("NumericUpDownCameraNameOffsetX");
		NumericUpDownCameraNameOffsetY = (NumericUpDown?)nameScope?.Find("NumericUpDownCameraNameOffsetY");
		CheckBoxShowTimestamp = (CheckBox?)nameScope?.Find("CheckBoxShowTimestamp");
		NumericUpDownTimestampOffsetX = (NumericUpDown?)nameScope?.Find("NumericUpDownTimestampOffsetX");
		NumericUpDownTimestampOffsetY = (NumericUpDown?)nameScope?.Find("NumericUpDownTimestampOffsetY");
		ButtonDefault = (Button?)nameScope?.Find("ButtonDefault");
		ButtonOK = (Button?)nameScope?.Find("ButtonOK");
		ButtonCancel = (Button?)nameScope?.Find("ButtonCancel");
	}

	public OSDCaptionSettingsWindowView()
	{
		InitializeComponent();
	}

#pragma warning disable AVLN3001
	/// <summary>
	/// Both radio buttons bind SmallFont, the second negated, so one setting drives the pair.
	/// </summary>
	internal RadioButton? RadioButtonSmallFont;
	internal RadioButton? RadioButtonNotSmallFont;
	internal CheckBox? CheckBoxTransparent;
	internal CheckBox? CheckBoxInvertColor;
	internal CheckBox? CheckBoxShowCameraName;
	internal NumericUpDown? NumericUpDownCameraNameOffsetX;
	internal NumericUpDown? NumericUpDownCameraNameOffsetY;
	internal CheckBox? CheckBoxShowTimestamp;
	internal NumericUpDown? NumericUpDownTimestampOffsetX;
	internal NumericUpDown? NumericUpDownTimestampOffsetY;
	internal Button? ButtonDefault;
	internal Button? ButtonOK;
	internal Button? ButtonCancel;
#pragma warning restore AVLN3001
}
}

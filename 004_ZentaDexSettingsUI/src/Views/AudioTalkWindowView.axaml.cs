using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Vigil.Avalonia.Views;

namespace ZentaDex.Settings.UI.Views;

/// <summary>
/// Code-behind for the audio talk device dialog; field visibility and values come from bindings in
/// the XAML, so this class only resolves named controls.
/// </summary>
public class AudioTalkWindowView : Vigil.Avalonia.Controls.VigilWindow
{
    internal Vigil.Avalonia.Controls.VigilTextBox DeviceName;
    internal ComboBox ComboBoxAudioTalkDevice;
    internal Vigil.Avalonia.Controls.VigilTextBox TextBoxAddress;
    internal Avalonia.Controls.NumericUpDown NumericUpDownSIPPort;
    internal Avalonia.Controls.NumericUpDown NumericUpDownDataPort;
    internal Avalonia.Controls.NumericUpDown NumericUpDownRTSPPort;
    internal Vigil.Avalonia.Controls.VigilTextBox TextBoxUserName;
    internal Vigil.Avalonia.Controls.VigilTextBox TextBoxPassword;
    internal Vigil.Avalonia.Controls.VigilTextBox TextBoxHTTPUsername;
    internal Vigil.Avalonia.Controls.VigilTextBox TextBoxHTTPPassword;
    internal Vigil.Avalonia.Controls.VigilTextBox TextBoxExtNumber;
    internal Button ButtonWebSettings;
    internal Button ButtonOK;
    internal Button ButtonCancel;

    public AudioTalkWindowView() : base()
    {
        InitializeComponent();

        // Needs DeviceName resolved first, so InitializeComponent must run before this call.
        SetDefaultControl(DeviceName);
    }
    
    /// <summary>
    /// With loadXaml false, fields stay null unless the XAML was loaded elsewhere, since Find uses
    /// this window's name scope.
    /// </summary>
    public void InitializeComponent(bool loadXaml = true, bool attachDevTools = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }

        var nameScope = this.FindNameScope();
        DeviceName = nameScope?.Find<Vigil.Avalonia.Controls.VigilTextBox>("DeviceName");
        ComboBoxAudioTalkDevice = nameScope?.Find<ComboBox>("ComboBoxAudioTalkDevice");
        TextBoxAddress = nameScope?.Find<Vigil.Avalonia.Controls.VigilTextBox>("TextBoxAddress");
        NumericUpDownSIPPort = nameScope?.Find<Avalonia.Controls.NumericUpDown>("NumericUpDownSIPPort");
        NumericUpDownDataPort = nameScope?.Find<Avalonia.Controls.NumericUpDown>("NumericUpDownDataPort");
        NumericUpDownRTSPPort = nameScope?.Find<Avalonia.Controls.NumericUpDown>("NumericUpDownRTSPPort");
        TextBoxUserName = nameScope?.Find<Vigil.Avalonia.Controls.VigilTextBox>("TextBoxUserName");
        TextBoxPassword = nameScope?.Find<Vigil.Avalonia.Controls.VigilTextBox>("TextBoxPassword");
        TextBoxHTTPUsername = nameScope?.Find<Vigil.Avalonia.Controls.VigilTextBox>("TextBoxHTTPUsername");
        TextBoxHTTPPassword = nameScope?.Find<Vigil.Avalonia.Controls.VigilTextBox>("TextBoxHTTPPassword");
        TextBoxExtNumber = nameScope?.Find<Vigil.Avalonia.Controls.VigilTextBox>("TextBoxExtNumber");
        ButtonWebSettings = nameScope?.Find<Button>("ButtonWebSettings");
        ButtonOK = nameScope?.Find<Button>("ButtonOK");
        ButtonCancel = nameScope?.Find<Button>("ButtonCancel");
    }
}

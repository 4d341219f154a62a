using Avalonia.Controls;
using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views;

/// <summary>
/// The view for add/edit an audio channel.
/// </summary>
public partial class AudioChannelWindowView : VigilWindow
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public AudioChannelWindowView()
    {
        InitializeComponent();
        // Must follow InitializeComponent, which assigns the named ChannelName control; before
        // that it is null.
        SetDefaultControl(ChannelName);
    }
}

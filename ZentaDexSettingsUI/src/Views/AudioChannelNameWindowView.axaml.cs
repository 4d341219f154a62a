/*
 * Window code-behind that builds its XAML layout, then passes the ChannelName control to
 * SetDefaultControl.
 */
using Avalonia.Controls;
using Vigil.Avalonia.Controls;
using Vigil.Avalonia.Views;

namespace ZentaDex.Settings.UI.Views;

public partial class AudioChannelNameWindowView : VigilWindow
{
    public AudioChannelNameWindowView()
    {
        this.InitializeComponent();
        // Must follow InitializeComponent, which assigns the named ChannelName field; before that
        // call it is null.
        SetDefaultControl(this.ChannelName);
    }
}

/*
 * Code-behind for a window whose constructor builds its controls from the paired markup.
 */
#pragma warning disable IDE0073
using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views;

public partial class AudioRecorderWindowView : VigilWindow
{
	public AudioRecorderWindowView()
	{
		this.InitializeComponent();
	}
}

/*
 * A window whose constructor only loads its layout from the paired Avalonia markup file.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;

namespace ZentaDex.Settings.UI.Views
{
	public partial class AlarmAlertSettingsWindowView : Vigil.Avalonia.Controls.VigilWindow
	{
		public AlarmAlertSettingsWindowView()
		{
			InitializeComponent();
		}
	}
}

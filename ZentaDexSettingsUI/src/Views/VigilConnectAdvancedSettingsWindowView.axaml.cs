/*
 * Code-behind for a window whose content is defined in AXAML markup.
 */
using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views
{
	public partial class VigilConnectAdvancedSettingsWindowView : VigilWindow
	{
		public VigilConnectAdvancedSettingsWindowView()
		{
			// Loads that markup.
			InitializeComponent();
		}
	}
}

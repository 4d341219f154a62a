/*
 * Part of the multiplexer window class: creates and returns a new panel color converter on every
 * call.
 */
using Vigil.Avalonia.Controls;
using ZentaDex.Settings.UI.Views.Converters;

namespace ZentaDex.Settings.UI.Views
{
	public partial class AnalogMultiplexerWindowView : VigilWindow
	{
		private static object CreatePanelColorConverter()
		{
			return new MultiplexerPanelColorConverter();
		}
	}
}

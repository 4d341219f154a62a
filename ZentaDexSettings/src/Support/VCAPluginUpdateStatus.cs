/*
 * Holds plugin update progress as a percent, status text, error text and plugin name.
 */
namespace ZentaDex.Settings.Support
{
	public class VCAPluginUpdateStatus
	{
		public int percent { get; set; }
		public string status { get; set; } = "";
		public string error { get; set; } = "";
		public string plugin_name { get; set; } = "";
	}
}

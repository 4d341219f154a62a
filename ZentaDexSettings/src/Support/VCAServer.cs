/*
 * Holds what is known about a server, namely its model, address, version and the network it was
 * detected from. HTTPPort defaults to 8080 and the strings start empty.
 */
namespace ZentaDex.Settings.Support
{
	public class VCAServer
	{
		public string ModelName { get; set; } = string.Empty;
		public string ModelNumber { get; set; } = string.Empty;
		public string IPAddress { get; set; } = string.Empty;
		public int HTTPPort { get; set; } = 8080;
		public string Version { get; set; } = string.Empty;
		public string DetectedFromNetworkName { get; set; } = string.Empty;
		public string DetectedFromIPAddress { get; set; } = string.Empty;
		public string DetectedFromSubnetMask { get; set; } = string.Empty;
	}
}

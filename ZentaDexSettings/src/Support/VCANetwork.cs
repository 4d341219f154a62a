/*
 * Maps a string key to each network device, which has a name and IPv4 settings; all strings and
 * lists start empty.
 */
namespace ZentaDex.Settings.Support
{
	public class VCANetwork
	{
		public Dictionary<string, VCANetworkDevice> devices { get; set; } = [];
	}

	public class VCANetworkDevice
	{
		public string name { get; set; } = "";
		public VCAIPv4 ipv4 { get; set; } = new VCAIPv4();
	}

	public class VCAIPv4
	{
		public string address { get; set; } = "";
		public string subnet { get; set; } = "";
		public string gateway { get; set; } = "";
		public string method { get; set; } = "";
		public List<string> dns_servers { get; set; } = [];
	}
}

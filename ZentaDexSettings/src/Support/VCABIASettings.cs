/*
 * Holds BIA settings as strings, almost all defaulting to "0", with a resolution string defaulting
 * to "1920x1080". JSON round-tripping and cloning come from VCAClonable.
 */
namespace ZentaDex.Settings.Support
{
	public class VCABIASettings : VCAClonable<VCABIASettings>
	{
		public string BIAenable { get; set; } = "0";
		public string vin_src { get; set; } = "0";
		public string streamid { get; set; } = "0";
		public string resolution { get; set; } = "1920x1080";
		public string snapshotBIA { get; set; } = "0";
		public string blob { get; set; } = "0";
		public string zones { get; set; } = "0";
		public string objects { get; set; } = "0";
		/// <summary>
		/// The @ prefix lets the C# keyword class be used as a name; it isn't part of the name, so
		/// System.Text.Json writes the property as "class".
		/// </summary>
		public string @class { get; set; } = "0";
		public string height { get; set; } = "0";
		public string speed { get; set; } = "0";
		public string area { get; set; } = "0";
		public string evt_msg { get; set; } = "0";
		public string sys_msg { get; set; } = "0";
		public string line_counters { get; set; } = "0";
		public string counters { get; set; } = "0";
		public string obj_id { get; set; } = "0";
		public string confidence { get; set; } = "0";
		public string dwell_time { get; set; } = "0";
		public string color_signature { get; set; } = "0";
		public string history { get; set; } = "0";
		public string all_object_detected { get; set; } = "0";
		public string alarmed_only { get; set; } = "0";
		public string dl_class { get; set; } = "0";
	}
}

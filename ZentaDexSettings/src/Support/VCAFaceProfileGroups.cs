/*
 * Holds a total count and a list of face profile groups, each with an id, a name and a profile
 * count.
 */
namespace ZentaDex.Settings.Support
{
	public class VCAFaceProfileGroups
	{
		public int totals { get; set; }
		public List<VCAFaceProfileGroup> groups { get; set; } = [];
	}

	/// <summary>
	/// Face profile group object.
	/// </summary>
	public class VCAFaceProfileGroup
	{
		public int id { get; set; }
		public string name { get; set; } = "";
		public int num_profiles { get; set; }
	}
}

using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace ZentaDex.Settings.Support
{
	public class VCAEngineConfig
	{
		/// <summary>
		/// Lists which tracking engines the device supports.
		/// </summary>
		public VCAEngineSupport support_engine { get; set; } = new VCAEngineSupport();

		/// <summary>
		/// The current object tracking engine.
		/// </summary>
		public string tracking_engine { get; set; } = "";
		
		/// <summary>
		/// The mode setting for each engine, keyed like support_engine.
		/// </summary>
		public VCAEngineMode engine_mode { get; set; } = new VCAEngineMode();

		public VCAEngineAdvanced advanced { get; set; } = new VCAEngineAdvanced();
	}

	[DataContract]
	public class VCAEngineSupport
	{
		/// <summary>
		/// The DataMember names are the hyphenated keys. The C# names use underscores instead.
		/// </summary>
		[DataMember(Name = "dl-object-tracker")]
		[JsonPropertyName("dl-object-tracker")]
		public int dl_object_tracker { get; set; }
		[DataMember(Name = "dl-people-tracker")]
		[JsonPropertyName("dl-people-tracker")]
		public int dl_people_tracker { get; set; }
	}

	[DataContract]
	public class VCAEngineMode
	{
		[DataMember(Name = "dl-object-tracker")]
		[JsonPropertyName("dl-object-tracker")]
		public string dl_object_tracker { get; set; } = "";
		[DataMember(Name = "dl-people-tracker")]
		[JsonPropertyName("dl-people-tracker")]
		public string dl_people_tracker { get; set; } = "";
	}

	[DataContract]
	public class VCAEngineAdvanced
	{
		[DataMember(Name = "dl-people-tracker")]
		[JsonPropertyName("dl-people-tracker")]
		public VCAEngineAdvancedPeopleTracker dl_people_tracker { get; set; } = new VCAEngineAdvancedPeopleTracker();
	}

	public class VCAEngineAdvancedPeopleTracker
	{
		/// <summary>
		/// Indicate whether need 'head' for people tracking.
		/// If 'auto' set to 'true', people tracking will auto swith to
		/// head detection mode when perspective of camera is 'Ceiling',
		/// set to 'false' otherwise.
		/// There only 2 values: 'true' and 'false'.
		/// </summary>
		public bool need_head { get; set; }
	}
}

using System.Text.Json;
using System.Text.Json.Serialization;

namespace ZentaDex.Settings.Support
{
	/// <summary>
	/// Observable main class
	/// </summary>
	/// <remarks>
	/// The class supports 2 different methods of setting the data.
	///  1. Template - The the observable is based on a template
	///  2. Setting explicity
	///  
	///  If the template is set, it will override any data explictly set with the exception of the name.
	/// </remarks>
	public class VCAObservable : VCAClonable<VCAObservable>
	{
		/// <summary>
		/// Typename of the observable template (eg TemplateAreaEvent_In)
		/// </summary>
		public string typename { get; set; } = "";

		/// <summary>
		/// Channel of the observable
		/// </summary>
		public int channel { get; set; } = -1;

		/// <summary>
		/// Direction in or out, for line crossing only
		/// </summary>
		public int angle { get; set; }

		/// <summary>
		/// Angle threshold for line in vs line out
		/// </summary>
		public int anglethreshold { get; set; } = 90;

		/// <summary>
		/// Calibration height for calibration template
		/// </summary>
		public double calibration_width { get; set; }

		/// <summary>
		/// Input of likes - perhaps needed
		/// </summary>
		public long input { get; set; } = 0xffffffff;

		/// <summary>
		/// Output of likes - perhaps needed
		/// </summary>
		public long source { get; set; } = 0xffffffff;

		/// <summary>
		/// Filter list - for excluding items by profile for example
		/// </summary>
		public List<string> filters { get; set; } = [];

		/// <summary>
		/// Applies to shadows during detection.
		/// </summary>
		public bool filter_shadows { get; set; }

		/// <summary>
		/// Some observables track a running count
		/// </summary>
		public int count { get; set; }

		/// <summary>
		/// Users can increment or decrement count
		/// </summary>
		public int threshold_value { get; set; }

		/// <summary>
		/// True is valid if event occurs, 
		/// flase if not event doesn't occur
		/// </summary>
		public bool triggers_action { get; set; }

		/// <summary>
		/// Confidence threshold
		/// </summary>
		public double confidence_threshold { get; set; } = .10;

		/// <summary>
		/// The way the observable is to behave.
		/// Like use forward or both directions
		/// </summary>
		public string direction { get; set; } = "a";
		
		/// <summary>
		/// Number of people/objects that need to be in the zone to trigger the observable.
		/// </summary>
		public int occurrences { get; set; }
		
		/// <summary>
		/// Speed limits used together with threshold.
		/// </summary>
		public int minspeed { get; set; }
		
		public int maxspeed { get; set; }
		
		/// <summary>
		/// Thresholds for speed. The user has to trigger the area for the number of 
		/// seconds in the threshold.
		/// </summary>
		public double threshold { get; set; }
		
		/// <summary>
		/// This value is used together with threshold.
		/// </summary>
		public double continuous_threshold { get; set; }
		
		/// <summary>
		/// Zone from observables and other actions
		/// </summary>
		public long zone { get; set; } = 0xffffffff;

		/// <summary>
		/// Zone assigned to attending employee for time in queue
		/// </summary>
		public long attendant_zone { get; set; } = 0xffffffff;

		/// <summary>
		/// Zone assigned to attendee for time in queue
		/// </summary>
		public long attendee_zone { get; set; } = 0xffffffff;

		/// <summary>
		/// Number of milliseconds the object needs to be dwelling in an area before it triggers. 
		/// Use 0 for instant trigger
		/// </summary>
		public int duration { get; set; } = 5000;

		/// <summary>
		/// Number of milliseconds the object needs to wait after dwelling 
		/// in an area before it triggers again.
		/// 
		/// In line crossing, it defines the amount of time to wait between a single object crossing a line.
		/// Setting it to 0 will push hundreds of events per second for a single object.
		/// </summary>
		public int interval { get; set; } = 5000;

		/// <summary>
		/// Heatmap offsets for x and y, -int16 - > +int16
		/// </summary>
		public int x { get; set; } = 32767;
		public int y { get; set; } = 32767;

		/// <summary>
		/// These lists hold input ids that change, set or reset the running count.
		/// </summary>
		public List<long> increment_inputs { get; set; } = [];
		public List<long> decrement_inputs { get; set; } = [];
		public List<long> occupancy_inputs { get; set; } = [];
		public List<long> reset_inputs { get; set; } = [];

		public string threshold_operator { get; set; } = "none";

		/// <summary>
		/// Name of the observable
		/// </summary>
		public string name { get; set; } = "";

		/// <summary>
		/// Schedule strings
		/// </summary>
		public List<string> schedule { get; set; } = [];

		/// <summary>
		/// The two inputs are used as a pair. 0xffffffff is the same default used for the other
		/// input and zone fields.
		/// </summary>
		public long inputa { get; set; } = 0xffffffff;
		public long inputb { get; set; } = 0xffffffff;

		/// <summary>
		/// Constrain to area
		/// </summary>
		public bool constrain_target { get; set; } = true;

		/// <summary>
		/// The is only used for the abandoned and removed templates.
		/// 
		/// 
		/// | Option          | Description                                                                        |
		/// |-----------------|------------------------------------------------------------------------------------|
		/// | any             | 5) Object                              Object state is ANY.                       |
		/// | stationary      | 6) Object                              Object state is STATIONARY.                |
		/// | moving          | 7) Object                              Object state is MOVING.                    |
		/// | spawning        | 10) Object                             Object state is SPAWNING.                  |
		/// | enter           | 11) Object                             Object state is ENTERED.                   |
		/// | exit            | 12) Object                             Object state is EXITED.                    |
		/// </summary>
		public object state { get; set; } = "stationary";

		/// <summary>
		/// Colours to allow for detection
		/// </summary>
		public List<string> colours { get; set; } = [];

		/// <summary>
		/// Filter for BIA size - only applicable for BIA 
		/// </summary>
		public string filter { get; set; } = "";
	}
}

using System.Collections.Generic;

namespace ZentaDex.Settings.Support
{
    /// <summary>
    /// One VCA channel; it can be deep-copied through VCAClonable.
    /// </summary>
    public class VCAChannel : VCAClonable<VCAChannel>
    {
        public bool enabled { get; set; } // Whether or not we are enabled or disabled (aka DayNight off etc)
        public int input { get; set; } // Channel number on actual hardware
        public int event_retrigger_time { get; set; }
        public string name { get; set; } = ""; // Human readable name "Input 1 - Camera 1"

        public string description { get; set; } = ""; // Human readable description "Day-Night (V-LANE-SME :: VCA Channel 1)"

        public VCACalibration calibration { get; set; } = new VCACalibration(); // Classical OpenCV calibration

        // USED BY DL_DETECTOR ONLY
        public int[] licenses { get; set; } = new int[] { }; // List of our commercial licenses - Required to turn on Deep learning, and shouldn't be overwritten (at this level) anyway

        public string tracking_engine { get; set; } = ""; // CPP type name "Classifier", "AutoTracker", "OldVCA", etc
        public VCATracker tracker { get; set; } = new VCATracker(); // GUI parameters only added Livehistogram_threshold
        /// <summary>
        /// Empty list by default; a new channel has no classes enabled.
        /// </summary>
        public List<VCAClassification> classification { get; set; } = new List<VCAClassification>(); // Only thing used by the V-Engine (List of enabled "People" & "Vehicles", and also their area/speed classifications)
        public VCAColourSignature colour_signature { get; set; } = new VCAColourSignature(); // The VCA Colour Classifier
        public VCATamper tamper { get; set; } = new VCATamper(); // VCA Tamper Detection
        public VCASceneChange scene_change { get; set; } = new VCASceneChange(); // VCA Scene Change Detector
        public VCADLClassifier dl_classifier { get; set; } = new VCADLClassifier(); // VCA Deep Learning Classifier License Activation
        public VCACalibrationFilter calibration_filter { get; set; } = new VCACalibrationFilter(); // VCA Calibration Filter

        // Premium SW Licenses
        public VCADLColourClassifier dl_colour_classifier { get; set; } = new VCADLColourClassifier(); // VCA Deep learning Colour Classifier License Activation - hold license information for separate license key
        public VCAOpticalFlow optical_flow { get; set; } = new VCAOpticalFlow(); // Premium Optical Flow - Allows Vengine to pick out primary optical flow pixels
    }

    public class VCAOpticalFlow
    {
        public bool enabled { get; set; }
    }

    public class VCADLColourClassifier
    {
        public bool enabled { get; set; }
        public int interval { get; set; } // Colour Scan Interval in milliseconds
        public int max_colours { get; set; } // Show max number of colours we have detected in any one file
    }

    public class VCACalibrationFilter
    {
        public bool enabled { get; set; }
    }

    public class VCADLClassifier
    {
        public bool enabled { get; set; }
    }

    public class VCACalibration
    {
        public VCAGrid grid { get; set; } = new VCAGrid(); // GUI parameters only
        public bool horizon { get; set; } // GUI parameter only
        public bool enabled { get; set; }
        public int height { get; set; }
        public int tilt { get; set; }
        public int fov { get; set; }
        public int roll { get; set; }
        public int pan { get; set; }
    }
    public class VCAGrid
    {
        public bool enabled { get; set; }
        public int spacing { get; set; }
        public VCAColourRGBA stroke { get; set; } = new VCAColourRGBA();
        public VCAColourRGBA fill { get; set; } = new VCAColourRGBA();
    }
    /// <summary>
    /// Zone colour uses byte channels, 0 to 255.
    /// </summary>
    public class VCAColourRGB
    {
        public byte r { get; set; }
        public byte g { get; set; }
        public byte b { get; set; }
    }
    /// <summary>
    /// Unlike VCAColourRGB, these channels are ints, so values outside 0 to 255 are not rejected by
    /// the type.
    /// </summary>
    public class VCAColourRGBA
    {
        public int r { get; set; }
        public int g { get; set; }
        public int b { get; set; }
        public double a { get; set; } // Alpha 0.0 - 1.0
    }
    public class VCATracker
    {
        
        public int stationary_time { get; set; } // How long an object needs to be still for
        public int stationary_hold_on_time { get; set; } // GUI ONLY

        // Tracker Comon Settings
        public int minimum_object_size { get; set; } // How small tracked objects can be
        public int maximum_object_size { get; set; } // How big tracked objects can be
        public int detection_point { get; set; } // The Bottom Detection Point of an object (% of Height) to Draw the tracking box etc
        /// <summary>
        /// The same field means a threshold for one engine and a filter size for another.
        /// </summary>
        public int sensitivity_threshold { get; set; } // Threshold (Autotracker)//Filter Size(Classifier)

        public bool require_initial_movement { get; set; } // Should we always send an event? (No movement)
    }

    public class VCAClassification
    {
        public string name { get; set; } = ""; //Person, Bicycle, Vehicle, Animal
        public VCAMinMax area { get; set; } = new VCAMinMax();
        public VCAMinMax speed { get; set; } = new VCAMinMax();
    }

    public class VCAMinMax
    {
        public int min { get; set; }
        public int max { get; set; }
    }
    public class VCASceneChange
    {
        public int alarm_timeout { get; set; }
        public int area_threshold { get; set; }
        /// <summary>
        /// When mode is not -1 the GUI sets the other scene-change values from a preset level.
        /// </summary>
        public int mode { get; set; } // Only used by the GUI.. sets all 3 others if it's not -1 - these parameters are gui parameters to pull out low, med, or high setting buttons
    }
    public class VCAColourSignature
    {
        public bool enabled { get; set; }
        public int max_colours { get; set; } // max number of colours in the image before we disable classification
    }
    public class VCATamper
    {
        public bool enabled { get; set; }
        public int alarm_timeout { get; set; }
        public int area_threshold { get; set; }

        public bool low_light { get; set; }
    }

    /// <summary>
    /// Zone with its shape and flags; it can be deep-copied through VCAClonable.
    /// </summary>
    public class VCAZone : VCAClonable<VCAZone>
    {
        public string name { get; set; } = "";
        /// <summary>
        /// Kept locally and not transmitted, so it has to be set again after loading from the
        /// device.
        /// </summary>
        public int channel { get; set; } // Not Transmitted, but we hold onto it here to remove/made decisions based on
        public bool polygon { get; set; } // Hold onto this for easy decision making on defaults
        public List<VCAPoint> points { get; set; } = new List<VCAPoint>(); // Zone coordinates
        /// <summary>
        /// A new zone is red: r 255 with g and b at 0.
        /// </summary>
        public VCAColourRGB colour { get; set; } = new VCAColourRGB { r = 255 };

        /// <summary>
        /// No flag set means a detection zone; a mask zone on channel 0 is a privacy zone.
        /// </summary>
        public bool detection { get; set; } = false; // Detection Zones by setting related booleans - Detection assumed by not having mask, trigger, or analysis flag)
        public bool mask { get; set; } = false; // Privacy Zones set by Mask && Channel == 0

        /// <summary>
        /// Parameterless form for deserialization; it leaves points empty and polygon false.
        /// </summary>
        public VCAZone() { } // FromJson defaults
        public VCAZone(bool polygon)
        {
            this.polygon = polygon;
            // Default points are placed straight away, so a zone never starts empty.
            ResetPoints();
        }
        /// <summary>
        /// Points are on a 0 to 65535 scale. A polygon is the centre square from 25% to 75%; a line
        /// is a horizontal segment at mid height.
        /// </summary>
        public void ResetPoints()
        {
            // Clearing first keeps the count at exactly 4 or 2, whatever was there before.
            points.Clear();
            if (polygon)
            {
                points.Add(new VCAPoint { x = 0x3FFF, y = 0x3FFF });
                points.Add(new VCAPoint { x = 0xBFFF, y = 0x3FFF });
                points.Add(new VCAPoint { x = 0xBFFF, y = 0xBFFF });
                points.Add(new VCAPoint { x = 0x3FFF, y = 0xBFFF });
            }
            else
            {
                points.Add(new VCAPoint { x = 0x3FFF, y = 0x7FFF }); // 16383, 32767
                points.Add(new VCAPoint { x = 0xBFFF, y = 0x7FFF }); // 49151, 32767
            }
        }
    }

    /// <summary>
    /// Coordinates on the 16-bit scale used by ResetPoints, where 0x7FFF is mid frame.
    /// </summary>
    public class VCAPoint
    {
        public int x { get; set; }
        public int y { get; set; }
    }
}

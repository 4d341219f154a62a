/*
 * Maps a card's numeric board type id and hardware id string to a display name, bitrate limits and
 * the list of resolutions it offers. Board families are chosen by fixed board ids, and models by
 * exact string equality in the small Is... predicates, which every other method reuses. HikBitRate
 * and HikSubBitRate derive a kbps value from idx, frame rate and a resolution factor, round it
 * down to a multiple of 8 and clamp it. GetSupportedAnalogResolutions reads the same ids from
 * ZentaDexCaps to build its choice list.
 */
using System;
using System.Collections.Generic;
using ZentaDex.Settings.Capabilities;

namespace ZentaDex.Settings.Configuration
{
    public static class Hardware
    {
        /// <summary>
        /// The family is checked by board id first, then the model by hardware id. A known family
        /// with an unmatched hardware id gets the family's generic name, and an unknown board id
        /// gets "?".
        /// </summary>
        public static string GetBoardName(int boardId, string hardwareId)
        {
            if (IsHikCard(boardId))
            {
                if (IsHik43xxCard(hardwareId))
                {
                    return "PRO3 SERIES";
                }
                else if (IsHik4304HFHCard(hardwareId))
                {
                    return "PRO3 HD-SDI";
                }
                else if (IsHik43xxAnd4304Card(hardwareId))
                {
                    return "PRO3 & HD-SDI";
                }
                return "PROSERIES";
            }
            else if (IsCProCard(boardId))
            {
                if (IsCProHD4000Card(hardwareId))
                {
                    return "PRO4 HD";
                }
                else if (IsCProHV4000Card(hardwareId))
                {
                    return "PRO4 HV";
                }
                return "PRO4";
            }
            else if (IsNoCard(boardId))
            {
                return "NVR";
            }
            return "?";
        }
        public static bool IsNoCard(int boardId)
        {
            return boardId == 14;
        }
        public static bool IsCProCard(int boardId)
        {
            return boardId == 20 || boardId == 21;
        }
        /// <summary>
        /// The hardware-id predicates use string ==, so matching is exact and case-sensitive, and a
        /// null id returns false rather than throwing.
        /// </summary>
        public static bool IsCProHD4000Card(string hardwareId)
        {
            return hardwareId == "HD4000EX";
        }
        public static bool IsCProHV4000Card(string hardwareId)
        {
            return hardwareId == "HV4000EX";
        }
        public static bool IsHikCard(int boardId)
        {
            return boardId == 19;
        }
        /// <summary>
        /// Matches only the single-model ids; the composite ids containing "/" belong to
        /// IsHik43xxAnd4304Card, so the sets never overlap and branch order in GetBoardName does
        /// not change the result.
        /// </summary>
        public static bool IsHik43xxCard(string hardwareId)
        {
            return hardwareId == "DS4316HFV" || hardwareId == "DS4316HCV" || hardwareId == "DS4308HFV" || hardwareId == "DS4308HCV";
        }
        public static bool IsHik4304HFHCard(string hardwareId)
        {
            return hardwareId == "DS4304HFH";
        }
        public static bool IsHik43xxAnd4304Card(string hardwareId)
        {
            return hardwareId == "DS4316HFV/DS4304HFH" || hardwareId == "DS4316HCV/DS4304HFH" || hardwareId == "DS4308HFV/DS4304HFH" || hardwareId == "DS4308HCV/DS4304HFH";
        }
        public static int MinCProBitRate()
        {
            return 256;
        }
        /// <summary>
        /// Only the IsCProHD4000Card id gets the 10000 ceiling; the HV id and any other value fall
        /// to 6000. MaxCProSubBitRate follows the same split.
        /// </summary>
        public static int MaxCProBitRate(string hardwareId)
        {
            if (IsCProHD4000Card(hardwareId))
            {
                return 10000;
            }
            return 6000;
        }
        public static int MaxCProSubBitRate(string hardwareId)
        {
            if (IsCProHD4000Card(hardwareId))
            {
                return 2000;
            }
            return 1000;
        }
        /// <summary>
        /// Returns kbps. The result is 0 when fps is not positive or the resolution is Disable.
        /// Otherwise idx is scaled by (fps + 4) / 34 and by the square root of a resolution factor,
        /// rounded down to a multiple of 8, then clamped between 100 and a card-dependent ceiling.
        /// Example: idx 64, Full, fps 10 gives 64 × 31.25 = 2000, then × 14 / 34 = 823.5, truncated
        /// to 823; subtracting 823 % 8 = 7 gives 816, which lies inside 100..4000.
        /// </summary>
        public static int HikBitRate(int idx, EnumChannelResolution resolution, double fps, string hardwareId, int channel, int hik43xxSlot, int hik43xxChannelTotal)
        {
            if (fps <= 0.0 || resolution == EnumChannelResolution.Disable)
            {
                return 0;
            }
            // The factor enters as its square root, so Quad's 1/4 scales by 0.5, QCIF's 1/16 by
            // 0.25 and Full1080P's 25 by 5. Every member not listed, including Full720P and the
            // VGA sizes, uses 1.0.
            var resFactor = resolution switch
            {
                EnumChannelResolution.FullQuad => 1.0 / 2.0,    //704x240 - Resolution: 1.0/2.0
                EnumChannelResolution.DCIF => 1.0 / 2.0,        //528x320 - Resolution: 1.0/2.0
                EnumChannelResolution.QCIF => 1.0 / 16.0,       //176x120 - Resolution: 1.0/16.0
                EnumChannelResolution.Quad => 1.0 / 4.0,        //352x240 - Resolution: 1.0/4.0
                EnumChannelResolution.Half1080P => 7.0 / 4.0,   //960x540 - Resolution: 1.75
                EnumChannelResolution.Full1080P => 25.0,        //1920x1080 - Resolution: 25.0
                _ => 1.0,                                       //704x480 - Resolution: 1.0
            };
            // Set LowerLimit and UpperBound
            if (fps < 1.0)
            {
                // Reached only for 0 < fps < 1, since non-positive fps already returned 0. With
                // fps held to 1..30, the (fps + 4) / 34 term runs from about 0.147 to exactly 1.
                fps = 1.0;
            }
            else if (fps > 30.0)
            {
                fps = 30.0;
            }
            var bitrate = (int)((((idx * 31.25) * (fps + 4.0)) / 34.0) * Math.Pow(resFactor, 1.0 / 2.0));
            //format for writing into NVR (multiple of 8)
            bitrate -= (bitrate % 8);

            // Set LowerLimit and UpperBound
            var limit = 4000;   //Kbps
            if (IsHik43xxCard(hardwareId) || IsHik4304HFHCard(hardwareId))
            {
                limit = 16000;  //Kbps
            }
            else if (IsHik43xxAnd4304Card(hardwareId))
            {
                // On a composite-id card, channels above hik43xxSlot × 4, up to that plus
                // hik43xxChannelTotal, get 8000 and all others get 16000. For example, slot 2 with
                // a total of 4 covers channels 9 through 12.
                if (channel > (hik43xxSlot * 4) && channel <= ((hik43xxSlot * 4) + hik43xxChannelTotal))
                {
                    limit = 8000;   //Kbps
                }
                else
                {
                    limit = 16000;  //Kbps
                }
            }
            return Math.Max(100, Math.Min(limit, bitrate));
        }
        /// <summary>
        /// Same shape as HikBitRate, but with a 16 multiplier, only QCIF reduced (factor 1/4, so ×
        /// 0.5) and a fixed 1024 kbps ceiling. Example: idx 64, Full, fps 30 gives 64 × 16 × 34 /
        /// 34 = 1024, already a multiple of 8 and equal to the ceiling; QCIF at the same settings
        /// gives 512.
        /// </summary>
        public static int HikSubBitRate(int idx, EnumChannelResolution resolution, double fps)
        {
            if (fps <= 0.0 || resolution == EnumChannelResolution.Disable)
            {
                return 0;
            }
            var resFactor = resolution switch
            {
                EnumChannelResolution.QCIF => 1.0 / 4.0,        //176x120 - Resolution: 0.25
                _ => 1.0,                                       //others - Resolution: 1.0
            };
            // Set LowerLimit and UpperBound
            if (fps < 1.0)
            {
                fps = 1.0;
            }
            else if (fps > 30.0)
            {
                fps = 30.0;
            }
            var bitrate = (int)((((idx * 16.0) * (fps + 4.0)) / 34.0) * Math.Pow(resFactor, 1.0 / 2.0));
            //format for writing into NVR (multiple of 8)
            bitrate -= (bitrate % 8);

            // Set LowerLimit and UpperBound
            var limit = 1024;   //Kbps
            return Math.Max(100, Math.Min(limit, bitrate));
        }
        /// <summary>
        /// Builds a fresh list on each call from caps.BoardTypeID and caps.HardwareID, so caps must
        /// not be null. ntsc only picks the description text, and nonRealTime matters only on Hik
        /// cards. A CPro board matching neither known model returns an empty list, and a board that
        /// is neither Hik nor CPro gets the fallback pair at the end.
        /// </summary>
        public static List<AnalogResolution> GetSupportedAnalogResolutions(ZentaDexCaps caps, bool ntsc, bool nonRealTime)
        {
            var rt = new List<AnalogResolution>();
            if (IsHikCard(caps.BoardTypeID))
            {
                // When the caps report non-real-time support and nonRealTime is false, only Quad
                // is offered and the hardware-id checks below are skipped.
                if (caps.HikSupportNonRealTime && !nonRealTime)
                {
                    rt.Add(new AnalogResolution { Resolution = EnumChannelResolution.Quad, Description = ntsc ? "352x240" : "352x288" });
                }
                else if (IsHik4304HFHCard(caps.HardwareID) || IsHik43xxAnd4304Card(caps.HardwareID))
                {
                    rt.Add(new AnalogResolution { Resolution = EnumChannelResolution.Quad, Description = ntsc ? "352x240" : "352x288" });
                    rt.Add(new AnalogResolution { Resolution = EnumChannelResolution.DCIF, Description = ntsc ? "528x320" : "528x384" });
                    rt.Add(new AnalogResolution { Resolution = EnumChannelResolution.Half1080P, Description = $"{'\u0039'}{'\u0036'}{'\u0030'}{'\u00d7'}{'\u0035'}{'\u0033'}{'\u0030'}" });                            // 960×540
                    rt.Add(new AnalogResolution { Resolution = EnumChannelResolution.Full1080P, Description = $"{'\u0031'}{'\u0039'}{'\u0032'}{'\u0030'}{'\u00d7'}{'\u0031'}{'\u0030'}{'\u0038'}{'\u0030'}" });             // 1920×1080
                }
                else
                {
                    rt.Add(new AnalogResolution { Resolution = EnumChannelResolution.Quad, Description = ntsc ? "352x240" : "352x288" });
                    rt.Add(new AnalogResolution { Resolution = EnumChannelResolution.DCIF, Description = ntsc ? "528x320" : "528x384" });
                    rt.Add(new AnalogResolution { Resolution = EnumChannelResolution.FullQuad, Description = ntsc ? "704x240" : "704x288" });
                    rt.Add(new AnalogResolution { Resolution = EnumChannelResolution.Full, Description = ntsc ? "704x480" : "576" });
                }
            }
            else if (IsCProCard(caps.BoardTypeID))
            {
                if (IsCProHD4000Card(caps.HardwareID))
                {
                    rt.Add(new AnalogResolution { Resolution = EnumChannelResolution.Quad, Description = ntsc ? "360x240" : "352x288" });
                    rt.Add(new AnalogResolution { Resolution = EnumChannelResolution.Full, Description = ntsc ? "720x480" : "704x576" });
                    rt.Add(new AnalogResolution { Resolution = EnumChannelResolution.Full720P, Description = $"{'\u0031'}{'\u0032'}{'\u0038'}{'\u0030'}{'\u0078'}{'\u0037'}{'\u0032'}{'\u0030'}" });                             // 1280x720
                    rt.Add(new AnalogResolution { Resolution = EnumChannelResolution.Full1080P, Description = $"{'\u0031'}{'\u0039'}{'\u0032'}{'\u0030'}{'\u00d7'}{'\u0031'}{'\u0030'}{'\u0038'}{'\u0030'}" });            // 1920×1080
                }
                else if (IsCProHV4000Card(caps.HardwareID))
                {
                    rt.Add(new AnalogResolution { Resolution = EnumChannelResolution.Quad, Description = ntsc ? "360x240" : "352x288" });
                    rt.Add(new AnalogResolution { Resolution = EnumChannelResolution.Full, Description = ntsc ? "720x480" : "704x576" });
                }
            }
            else
            {
                rt.Add(new AnalogResolution { Resolution = EnumChannelResolution.Quad, Description = ntsc ? "352x240" : "352x288" });
                rt.Add(new AnalogResolution { Resolution = EnumChannelResolution.FullQuad, Description = ntsc ? "704x480" : "704x576" });
            }

            return rt;
        }
        /// <summary>
        /// One selectable resolution: the enum value to store and the text to show. ToString
        /// returns Description, so formatting the item as a string yields that text.
        /// </summary>
        public class AnalogResolution
        {
            public EnumChannelResolution Resolution { get; set; }
            public string Description { get; set; } = "";
            public override string ToString()
            {
                return Description;
            }
        }
    }
}

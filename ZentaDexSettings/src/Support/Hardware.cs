/*
 * Maps capture-board IDs and hardware ID strings to product names, bitrate limits and the analog
 * resolutions offered. The board ID selects a family and the exact hardware string narrows it to a
 * model. The bitrate helpers compute a rate from idx, frame rate and resolution, then clamp it
 * into a per-model range.
 */
using System;
using System.Collections.Generic;
using ZentaDex.Settings.Capabilities;

namespace ZentaDex.Settings.Support
{
    public static class Hardware
    {
        /// <summary>
        /// Pairs a resolution enum value with its display text. ToString returns that text, so the
        /// object shows as its description.
        /// </summary>
        public class AnalogResolution
        {

            public EnumChannelResolution Resolution { get; set; }
            public string Description { get; set; } = "";
            public override string ToString() { return Description; }
        }

        /// <summary>
        /// Checks the board family first, then the model string. An unknown board yields "?", and a
        /// known family with an unmatched model falls back to the family name. For example, board
        /// 20 with "HV4000EX" gives "PRO4 HV", and with any other string it gives "PRO4".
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
                } else if (IsCProHV4000Card(hardwareId))
                {
                    return "PRO4 HV";
                } else
                {
                    return "PRO4";
                }
            }
            else if (IsNoCard(boardId))
            {
                return "NVR";
            }
            else
            {
                return "?";
            }
        }

        public static bool IsNoCard(int boardId)
        {
            return boardId == 14;
        }
        public static bool IsCProCard(int boardId)
        {
            return boardId == 20 || boardId == 21;
        }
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
        public static bool IsHik43xxCard(string hardwareId)
        {
            // These are exact, case-sensitive matches only. A combined string such as
            // "DS4316HFV/DS4304HFH" matches IsHik43xxAnd4304Card instead.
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
        /// <summary>
        /// This is a fixed lower bound for every CPro model.
        /// </summary>
        public static int MinCProBitRate()
        {
    		return 256;
        }
        public static int MaxCProBitRate(string hardwareId)
        {
            // HD4000EX allows up to 10000 and every other model 6000. The sub-stream limits below
            // are 2000 and 1000.
            return IsCProHD4000Card(hardwareId) ? 10000 : 6000;
        }
        public static int MaxCProSubBitRate(string hardwareId)
        {
            return IsCProHD4000Card(hardwareId) ? 2000 : 1000;
        }
        /// <summary>
        /// Main-stream bitrate: idx scales it linearly, frame rate enters as fps + 4, and the
        /// resolution factor enters as a square root. It returns 0 for a disabled resolution or
        /// non-positive fps, and otherwise a value from 100 up to the model's ceiling.
        /// </summary>
        public static int HikBitRate(int idx, EnumChannelResolution resolution, double fps, string hardwareId, int channel, int hik43xxSlot, int hik43xxChannelTotal)
        {
            if (fps <= 0 || resolution == EnumChannelResolution.Disable)
            {
                return 0;
            }

            double resValues;

            switch (resolution)
            {
                // Unlisted resolutions such as Full use a factor of 1. The square root softens the
                // factors, so Quad (1/4) halves the rate and Full1080P (25) multiplies it by 5.
                case EnumChannelResolution.QCIF: resValues = 1.0 / 16.0; break;
                case EnumChannelResolution.Quad: resValues = 1.0 / 4.0; break;
                case EnumChannelResolution.FullQuad:
                case EnumChannelResolution.DCIF: resValues = 1.0 / 2.0; break;
                case EnumChannelResolution.Half1080P: resValues = 1.75; break;
                case EnumChannelResolution.Full1080P: resValues = 25.0; break;
                default: resValues = 1.0; break;
            }

            // The clamp runs after the zero check, so a fractional rate such as 0.5 is raised to 1
            // rather than returning 0, and anything above 30 counts as 30.
            fps = Math.Max(1, Math.Min(fps, 30));

            // Example: idx 4 at 26 fps with Full1080P gives 4 × 31.25 × 30 / 34 × 5 ≈ 551.5. That
            // truncates to 551, and the next line rounds it down to 544.
            int bitrate = (int)(idx * 31.25 * (fps + 4) / 34 * Math.Pow(resValues, 0.5));
            // Rounds down to a multiple of 8.
            bitrate = bitrate - (bitrate % 8);
            int maxValue = 4000;
            if (Hardware.IsHik43xxCard(hardwareId) || Hardware.IsHik4304HFHCard(hardwareId))
            {
                maxValue = 16000;
            }
            else if (Hardware.IsHik43xxAnd4304Card(hardwareId))
            {
                // On combined cards, channels from hik43xxSlot*4+1 through
                // hik43xxSlot*4+hik43xxChannelTotal are capped at 8000, and every other channel at
                // 16000. For example, slot 2 with 4 channels caps channels 9 to 12.
                if (channel > hik43xxSlot * 4 && channel <= hik43xxSlot * 4 + hik43xxChannelTotal)
                {
                    maxValue = 8000;
                }
                else
                {
                    maxValue = 16000;
                }
            }
            // The floor of 100 applies whenever the formula gives less, so apart from the early 0
            // the result is never below 100.
            return Math.Max(100, Math.Min(maxValue, bitrate));
        }

        public static bool IsV250OrV500(ZentaDexCaps caps)
        {
            // True only when the analog support utility is in use and the board ID is the one
            // IsNoCard matches.
            return caps.UsingAnalogSupportUtility && Hardware.IsNoCard(caps.BoardTypeID);   // caps.HardwareID returns System.Raw for V500
        }
        /// <summary>
        /// Sub-stream variant: the coefficient is 16 instead of 31.25, the factor is 1/4 for QCIF
        /// and 1 otherwise, and the ceiling is a fixed 1024. Example: idx 4 at 26 fps with Full
        /// gives 4 × 16 × 30 / 34 ≈ 56.5, truncated to 56. That is already a multiple of 8 and is
        /// then raised to the floor of 100.
        /// </summary>
        public static int HikSubBitRate(int idx, EnumChannelResolution resolution, double fps) {
            // The sub-bitrate uses a different formula as the 2nd stream is only being used to capture low resolutions
            if (fps <= 0 || resolution == EnumChannelResolution.Disable)
            {
                return 0;
            }

            double resValues = ((resolution == EnumChannelResolution.QCIF) ? 1.0/4.0 : 1.0);

            fps = Math.Max(1, Math.Min(fps, 30));

            int bitrate = (int)(idx * 16.0 * (fps + 4) / 34 * Math.Pow(resValues, 0.5));
            bitrate = bitrate - (bitrate % 8);
            int maxValue = 1024;    // 1 MBPS
            return Math.Max(100, Math.Min(maxValue, bitrate));
        }

        /// <summary>
        /// Builds the resolution choices for the board in caps, picking NTSC or PAL dimension text
        /// by ntsc. A CPro board whose hardware string matches neither model yields an empty list.
        /// </summary>
        public static List<Hardware.AnalogResolution> GetSupportedAnalogResolutions(ZentaDexCaps caps, bool ntsc, bool nonRealTime)
        {
            List<AnalogResolution> list = new List<AnalogResolution>();

            if (IsHikCard(caps.BoardTypeID))
            {
                // This test runs before the model tests, so a Hik board that supports
                // non-real-time offers only Quad when nonRealTime is false, even on 4304 and
                // combined models.
                if (caps.HikSupportNonRealTime && !nonRealTime)
                { 
                    list.Add(new AnalogResolution() { Resolution = EnumChannelResolution.Quad, Description = (ntsc) ? "352x240" : "352x288" });
                } else if (IsHik4304HFHCard(caps.HardwareID) || IsHik43xxAnd4304Card(caps.HardwareID))
                {
                    list.Add(new AnalogResolution() { Resolution = EnumChannelResolution.Quad, Description = (ntsc) ? "352x240" : "352x288" });

                    list.Add(new AnalogResolution() { Resolution = EnumChannelResolution.DCIF, Description = (ntsc) ? "528x320" : "528x384" });
                    list.Add(new AnalogResolution() { Resolution = EnumChannelResolution.Half1080P, Description = "960×540" });
                    list.Add(new AnalogResolution() { Resolution = EnumChannelResolution.Full1080P, Description = "1920×1080" });

                }
                else
                {
                    list.Add(new AnalogResolution() { Resolution = EnumChannelResolution.Quad, Description = (ntsc) ? "352x240" : "352x288" });
                    list.Add(new AnalogResolution() { Resolution = EnumChannelResolution.DCIF, Description = (ntsc) ? "528x320" : "528x384" });
                    list.Add(new AnalogResolution() { Resolution = EnumChannelResolution.FullQuad, Description = (ntsc) ? "704x240" : "704x288" });
                    list.Add(new AnalogResolution() { Resolution = EnumChannelResolution.Full, Description = (ntsc) ? "704x480" : "704x576" });
                }

            }
            else if (IsCProCard(caps.BoardTypeID)) {

                if (IsCProHD4000Card(caps.HardwareID))
                {
                    list.Add(new AnalogResolution() { Resolution = EnumChannelResolution.Quad, Description = (ntsc) ? "360x240" : "352x288" });
                    list.Add(new AnalogResolution() { Resolution = EnumChannelResolution.Full, Description = (ntsc) ? "720x480" : "704x576" });
                    list.Add(new AnalogResolution() { Resolution = EnumChannelResolution.Full720P, Description = "1280x720" });
                    list.Add(new AnalogResolution() { Resolution = EnumChannelResolution.Full1080P, Description = "1920×1080" });
                }
                else if (IsCProHV4000Card(caps.HardwareID))
                {
                    list.Add(new AnalogResolution() { Resolution = EnumChannelResolution.Quad, Description = (ntsc) ? "360x240" : "352x288" });
                    list.Add(new AnalogResolution() { Resolution = EnumChannelResolution.Full, Description = (ntsc) ? "720x480" : "704x576" });
                }
            }
            else
            {
                // Every board that is neither Hik nor CPro, board 14 included, gets Quad and
                // FullQuad. Here FullQuad carries 704x480 or 704x576 text, unlike on Hik boards.
                list.Add(new AnalogResolution() { Resolution = EnumChannelResolution.Quad, Description = (ntsc) ? "352x240" : "352x288" });
                list.Add(new AnalogResolution() { Resolution = EnumChannelResolution.FullQuad, Description = (ntsc) ? "704x480" : "704x576" });
            }

            return list;
        }

        public static bool IsCproCamera(int vigilIPCameraType)
        {
            return vigilIPCameraType == (int)EnumIPCameraType.CSD;
        }
    }
}

/*
 * Stores camera placement for analog multiplexer monitors as nested dictionaries keyed by monitor,
 * then layout, then page, then screen, with the camera number as the final value. SetLayout and
 * SetCamera create any missing level on demand, and GetScreens reads one page back without
 * creating anything.
 */
using System.Collections.Generic;

namespace ZentaDex.Settings.Configuration;

public class VigilAnalogMultiplexerSettings : VigilSettingsBase<VigilAnalogMultiplexerSettings>
{
    public Dictionary<int, VigilAnalogMultiplexerMonitor> Monitors { get; set; } = new();

    /// <summary>
    /// Returns the stored screen-to-camera dictionary itself, so edits to the result change these
    /// settings; returns null when the monitor, layout or page is absent.
    /// </summary>
    public Dictionary<int, int>? GetScreens(int monitor, int layout, int page)
    {
        if (Monitors.TryGetValue(monitor, out VigilAnalogMultiplexerMonitor? mi))
            if (mi.LayoutPageScreenCamera.TryGetValue(layout, out Dictionary<int, Dictionary<int, int>>? l))
                if (l.TryGetValue(page, out Dictionary<int, int>? s))
                    return s;

        return null;
    }

    public void SetLayout(int monitor, int layout)
    {
        if (!Monitors.ContainsKey(monitor))
            Monitors[monitor] = new VigilAnalogMultiplexerMonitor();

        // Only the monitor's current layout number changes here; camera assignments for every
        // layout are left as they are.
        Monitors[monitor].Layout = layout;
    }

    /// <summary>
    /// A camera may appear at most once per page, so any other screen holding it is set to -1
    /// first. Example: page {1:5, 2:7}, SetCamera for screen 2 with camera 5 gives {1:-1, 2:5}.
    /// </summary>
    public void SetCamera(int monitor, int layout, int page, int screen, int cam)
    {
        if (!Monitors.ContainsKey(monitor))
            Monitors[monitor] = new VigilAnalogMultiplexerMonitor();

        if (!Monitors[monitor].LayoutPageScreenCamera.ContainsKey(layout))
            Monitors[monitor].LayoutPageScreenCamera[layout] = new Dictionary<int, Dictionary<int, int>>();

        if (!Monitors[monitor].LayoutPageScreenCamera[layout].ContainsKey(page))
            Monitors[monitor].LayoutPageScreenCamera[layout][page] = new Dictionary<int, int>();

        //Depending on data structure, we're not expecting or allowing to have two or more screens with the same camera
        foreach (int s in Monitors[monitor].LayoutPageScreenCamera[layout][page].Keys)
            if (Monitors[monitor].LayoutPageScreenCamera[layout][page][s] == cam)
                Monitors[monitor].LayoutPageScreenCamera[layout][page][s] = -1;

        Monitors[monitor].LayoutPageScreenCamera[layout][page][screen] = cam;
    }
}

using System.Collections.Generic;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.Configuration;

/// <summary>
/// One analog output monitor: its layout index, output type and cameras keyed by layout, page and
/// screen.
/// </summary>
public class VigilAnalogMultiplexerMonitor : VigilSettingsBase<VigilAnalogMultiplexerMonitor>
{
    public int Layout { get; set; }
    public EnumAnalogMultiplexerOutputType OutputType { get; set; }
    public Dictionary<int, Dictionary<int, Dictionary<int, int>>> LayoutPageScreenCamera { get; set; } = new();
}

using System;
using System.Collections.Generic;

namespace ZentaDex.Settings.Configuration.VCACore;

/// <summary>
/// A configured VCA server and its channels; channels refer to it by ID.
/// </summary>
public class VigilVCAServer : VigilSettingsBase<VigilVCAServer>
{
    /// <summary>
    /// Each new instance draws a fresh GUID string, which channels use to refer to this server.
    /// </summary>
    public string ID { get; set; } = Guid.NewGuid().ToString();
    public bool Enabled { get; set; } = true;
    public string Name { get; set; } = string.Empty;
    public string DeviceType { get; set; } = string.Empty;
    public string IPAddress { get; set; } = string.Empty;
    public int HTTPPort { get; set; } = 8080;
    /// <summary>
    /// RTSPPort has no default and stays 0 until set, unlike HTTPPort's 8080.
    /// </summary>
    public int RTSPPort { get; set; }
    public string Username { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    public string Version { get; set; } = string.Empty;
    public List<VigilVCAServerChannel> Channels { get; set; } = new();
}

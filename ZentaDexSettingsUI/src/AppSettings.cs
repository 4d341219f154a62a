using System.Text.Json;
using System.Text.Json.Serialization;

namespace ZentaDex.Settings.UI;

internal class AppSettings
{
    public string LastServerVigilConnectAlias { get; set; } = "";
    public string LastServerIPAddress { get; set; } = "127.0.0.1";
    public int LastServerPort { get; set; } = 22801;
    public string LastServerUsername { get; set; } = "";
    /// <summary>
    /// Read by Program.Main to decide whether the single-instance mutex is used.
    /// </summary>
    public bool AllowMultipleInstances { get; set; }
    public bool TestMode { get; set; }

    private static string SettingsFile =>
        System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".vsmu");

    public static AppSettings Load()
    {
        try
        {
            return JsonSerializer.Deserialize<AppSettings>(System.IO.File.ReadAllText(SettingsFile)) ?? new AppSettings();
        }
        catch { }

        return new AppSettings();
    }

    public void Save()
    {
        try
        {
            System.IO.File.WriteAllText(SettingsFile, JsonSerializer.Serialize(this, new JsonSerializerOptions() { WriteIndented = true }));
        }
        catch { }
    }
}

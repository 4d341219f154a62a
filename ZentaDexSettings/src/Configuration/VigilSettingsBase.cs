/*
 * Gives settings classes JSON round-tripping, deep cloning through serialization, and equality by
 * comparing serialized text. FromJson returns a new default T for blank, null or unparsable input.
 */
using System.Text.Json;

namespace ZentaDex.Settings.Configuration;

public abstract class VigilSettingsBase<T> where T : new()
{
    public static T FromJson(string json)
    {
        if (!string.IsNullOrWhiteSpace(json))
            try
            {
                T? obj = JsonSerializer.Deserialize<T>(json);
                return obj is null ? new T() : obj;
            }
            catch { }

        return new T();
    }

    /// <summary>
    /// Serializing with the runtime type includes the derived class's properties.
    /// </summary>
    public string ToJson()
        => JsonSerializer.Serialize(this, GetType());

    public T Clone()
        => FromJson(ToJson());

    public bool SameAs(VigilSettingsBase<T>? o)
        => o is not null && o.ToJson() == ToJson();
}

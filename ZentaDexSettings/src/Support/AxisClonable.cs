/*
 * Gives a JSON-serializable settings type JSON round-tripping and deep copies. Clone writes the
 * object's runtime type to JSON and parses it back as T, which yields a fresh object graph.
 */
using System.Text.Json;

namespace ZentaDex.Settings.Support
{
    public abstract class AxisClonable<T> where T : new()
    {
        public static T FromJson(string json)
        {
            try
            {
                var config = JsonSerializer.Deserialize<T>(json);
                return config ?? new T();
            }
            catch
            {
                // Malformed JSON gives a default T instead of an exception, and so does the JSON
                // literal null on the line above.
                return new T();
            }
        }

        public string ToJson()
        {
            return JsonSerializer.Serialize(this, this.GetType());
        }

        public T Clone()
        {
            return FromJson(ToJson());
        }
    }
}

/*
 * Carries a directory listing, a path plus the names of its subfolders and files, and converts it
 * to and from JSON with default serializer options.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace ZentaDex.Settings.Support
{
    public class FolderInfo
    {
        public string Path { get; set; } = "";

        public List<string> Folders { get; set; } = new List<string>();

        public List<string> Files { get; set; } = new List<string>();

        public string ToJson()
        {
            return System.Text.Json.JsonSerializer.Serialize(this, new JsonSerializerOptions()
            {
            });
        }

        public static FolderInfo FromJson(string json)
        {
            // Returns null for the JSON literal null and throws on malformed input, unlike
            // AxisClonable.FromJson.
            return System.Text.Json.JsonSerializer.Deserialize<FolderInfo>(json);
        }
    }
}

/*
 * Adds System.Text.Json round-tripping to a subclass. Clone serializes and then deserializes, and
 * bad input yields a new default T.
 */
using System.Text.Json;

namespace ZentaDex.Settings.Support
{
	public abstract class VCAClonable<T> where T : new()
	{
		public static T FromJson(string json)
		{
			try
			{
				return JsonSerializer.Deserialize<T>(json) ?? new T();
			}
			catch
			{
			}

			return new T();
		}

		public string ToJson()
		{
			return JsonSerializer.Serialize(this, this.GetType());
		}

		public T Clone()
		{
			string json = ToJson();
			return FromJson(json);
		}
	}
}

// Stand-in for JsonFx's reader and writer, which no registry serves: System.Text.Json does the work.
namespace JsonFx.Json
{
	public static class JsonReader
	{
		public static T Deserialize<T> (string value) { return System.Text.Json.JsonSerializer.Deserialize<T>(value); }
	}

	public static class JsonWriter
	{
		public static string Serialize (object value) { return System.Text.Json.JsonSerializer.Serialize(value); }
	}
}

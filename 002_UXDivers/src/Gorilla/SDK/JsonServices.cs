using Newtonsoft.Json.Linq;

namespace UXDivers.Gorilla.SDK
{
	/// <summary>
	/// Sample data as Newtonsoft JSON tokens.
	/// </summary>
	public class JsonLoader : IJsonLoader
	{
		public object LoadObject(string json)
		{
			return JToken.Parse(json);
		}
	}

	public class JsonInspector : IJsonInspector
	{
		public object GetProperty(object obj, string name)
		{
			return (obj as JObject)?[name];
		}
	}
}

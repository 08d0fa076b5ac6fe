// Replacement for the JSON class the scripts use for the score table: objects as Hashtable, arrays
// as ArrayList, numbers as double. The parsing and writing are Newtonsoft.Json's.
using System.Collections;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Procurios.Public
{
	public static class JSON
	{
		public static string JsonEncode(object json) { return JsonConvert.SerializeObject(json); }

		public static object JsonDecode(string json) { return Plain(JToken.Parse(json)); }

		static object Plain(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					var table = new Hashtable();
					foreach (JProperty property in ((JObject) token).Properties()) table[property.Name] = Plain(property.Value);
					return table;
				case JTokenType.Array:
					return new ArrayList(token.Select(Plain).ToList());
				case JTokenType.Integer:
				case JTokenType.Float:
					return token.Value<double>();
				default:
					return ((JValue) token).Value;
			}
		}
	}
}

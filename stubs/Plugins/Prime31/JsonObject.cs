// Stands in for Prime31's JSON kit: JsonObject and JsonArray, what Json.decode gives back for objects and arrays.
using System.Collections.Generic;

namespace Prime31
{
	/// <summary>A decoded JSON object. Its text is its JSON, so that callers may decode an element again.</summary>
	public class JsonObject : Dictionary<string, object>
	{
		public override string ToString()
		{
			return Json.encode(this);
		}
	}

	/// <summary>A decoded JSON array. Its text is its JSON.</summary>
	public class JsonArray : List<object>
	{
		public override string ToString()
		{
			return Json.encode(this);
		}
	}
}

// Stands in for the Facebook SDK's Facebook.MiniJSON and HttpMethod; Json hands on to the global MiniJSON class.
using System.Collections;
using System.Collections.Generic;

namespace Facebook
{
	public enum HttpMethod { GET, POST, DELETE }
}

namespace Facebook.MiniJSON
{
	public static class Json
	{
		/// <summary>Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, long (whole numbers), double, bool or null.</summary>
		public static object Deserialize(string json)
		{
			return convert(global::MiniJSON.jsonDecode(json));
		}

		static object convert(object value)
		{
			var table = value as Hashtable;
			if (table != null)
			{
				var dict = new Dictionary<string, object>();
				foreach (DictionaryEntry e in table) dict[(string)e.Key] = convert(e.Value);
				return dict;
			}
			var array = value as ArrayList;
			if (array != null)
			{
				var list = new List<object>();
				foreach (object o in array) list.Add(convert(o));
				return list;
			}
			if (value is double)
			{
				double d = (double)value;
				if (d == System.Math.Floor(d) && System.Math.Abs(d) < 9.2e18) return (long)d;
			}
			return value;
		}
	}
}

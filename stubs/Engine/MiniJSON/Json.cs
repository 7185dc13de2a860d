// Stand-in for the MiniJSON helper (MiniJSON.Json), not the library: it hands on to
// Newtonsoft.Json and gives the game Dictionary<string,object>, List<object>, long, double, bool,
// string and null, as MiniJSON does (invalid JSON -> null). Facebook.MiniJSON.Json (Facebook/) uses it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON
{
    /// <summary>
    /// Converts JSON text to and from plain dictionaries, lists, longs, doubles, bools, strings and
    /// null, reading through Newtonsoft.Json's token tree and writing with a recursive
    /// StringBuilder walk.
    /// </summary>
    public static class Json
    {
        /// <summary>Parses JSON into plain objects; null for null or invalid JSON.</summary>
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
                {
                    var token = JToken.ReadFrom(reader);
                    // Trailing text other than a comment makes the result null here, whereas
                    // MiniJSON's own parser reads the first value and ignores whatever follows it.
                    if (reader.Read() && reader.TokenType != JsonToken.Comment) return null; // trailing content
                    return ToPlain(token);
                }
            }
            catch (JsonException) { return null; }
        }

        static object ToPlain(JToken t)
        {
            switch (t.Type)
            {
                case JTokenType.Object:
                    var d = new Dictionary<string, object>();
                    foreach (var p in ((JObject)t).Properties()) d[p.Name] = ToPlain(p.Value);
                    return d;
                case JTokenType.Array:
                    var l = new List<object>();
                    foreach (var e in (JArray)t) l.Add(ToPlain(e));
                    return l;
                case JTokenType.Integer:
                    var v = ((JValue)t).Value;
                    if (v is long || v is int) return Convert.ToInt64(v);
                    return Convert.ToDouble(v, CultureInfo.InvariantCulture); // beyond long
                case JTokenType.Float: return Convert.ToDouble(((JValue)t).Value, CultureInfo.InvariantCulture);
                case JTokenType.Boolean: return (bool)t;
                case JTokenType.Null: case JTokenType.Undefined: return null;
                default: return Convert.ToString(((JValue)t).Value, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>Writes dictionaries, lists, strings, numbers, bools and null as JSON; other objects as their string.</summary>
        public static string Serialize(object obj)
        {
            var sb = new StringBuilder();
            Write(sb, obj);
            return sb.ToString();
        }

        static void Write(StringBuilder sb, object v)
        {
            if (v == null) sb.Append("null");
            else if (v is string || v is char) sb.Append(JsonConvert.ToString(v.ToString()));
            else if (v is bool b) sb.Append(b ? "true" : "false");
            else if (v is IDictionary dict)
            {
                sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry e in dict)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    sb.Append(JsonConvert.ToString(e.Key.ToString())).Append(':');
                    Write(sb, e.Value);
                }
                sb.Append('}');
            }
            else if (v is IEnumerable list)
            {
                sb.Append('[');
                bool first = true;
                foreach (var e in list)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    Write(sb, e);
                }
                sb.Append(']');
            }
            else if (v is float f) sb.Append(f.ToString("R", CultureInfo.InvariantCulture));
            else if (v is double dbl) sb.Append(dbl.ToString("R", CultureInfo.InvariantCulture));
            else if (v is decimal m) sb.Append(m.ToString(CultureInfo.InvariantCulture));
            else if (v is IConvertible && (v.GetType().IsPrimitive)) sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture));
            else sb.Append(JsonConvert.ToString(v.ToString()));
        }
    }
}

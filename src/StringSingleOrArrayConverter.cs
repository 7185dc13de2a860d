/*
 * The converter only accepts List<string> targets. ReadJson loads the whole token and branches on
 * its type. Writing defers to the serializer, so a list is always written as an array.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Reads a JSON string or an array of strings into a List&lt;string&gt;; null stays null.
/// </summary>
public class StringSingleOrArrayConverter : JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(List<string>);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        JToken token = JToken.Load(reader);
        if (token.Type == JTokenType.Null)
        {
            return null;
        }
        if (token.Type == JTokenType.Array)
        {
            return token.ToObject<List<string>>();
        }
        // Any other token becomes a one-item list of its text: a JSON string "a" gives ["a"], and
        // the number 5 gives ["5"].
        return new List<string> { token.ToString() };
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        serializer.Serialize(writer, value);
    }
}

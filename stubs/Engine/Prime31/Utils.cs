// Stand-in for Prime31's Utils.logObject (plugin debug helper), not the plugin: prints the object,
// dictionaries and lists as JSON.
using System.Collections;
using UnityEngine;

namespace Prime31
{
    public static class Utils
    {
        public static void logObject(object obj)
        {
            Debug.Log(obj is IDictionary || obj is IList ? MiniJSON.Json.Serialize(obj) : obj == null ? "null" : obj.ToString());
        }
    }
}

/*
 * Passes each call straight to Unity's JsonUtility with the same arguments, including the optional
 * pretty-print flag.
 */
using UnityEngine;

namespace AldeTra
{
    public static class JsonUtil
    {
        public static T FromJson<T>(string msg)
        {
            return JsonUtility.FromJson<T>(msg);
        }

        public static string ToJson(object obj, bool prettyPrint = false)
        {
            return JsonUtility.ToJson(obj, prettyPrint);
        }

        /// <summary>
        /// Only fields present in the json are overwritten; the rest keep their current values.
        /// </summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonUtility.FromJsonOverwrite(json, objectToOverwrite);
        }
    }
}

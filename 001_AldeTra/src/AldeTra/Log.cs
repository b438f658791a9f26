/*
 * Gates Unity console logging on Core.settings.DoLogs. Plain messages always print in the editor.
 * Errors and warnings are dropped until settings load, even in the editor.
 */
using UnityEngine;

namespace AldeTra
{
    public class Log
    {
        public static void doLog(object msg)
        {
            if (Application.isEditor || Core.settings != null && Core.settings.DoLogs)
                Debug.Log(msg);
        }

        public static void doLogError(object msg)
        {
            if (Core.settings != null && Core.settings.DoLogs)
                Debug.LogError(msg);
        }

        public static void doLogWarning(object msg)
        {
            if (Core.settings != null && Core.settings.DoLogs)
                Debug.LogWarning(msg);
        }
    }
}

// Stands for the engine's ad service (UnityEngine.Advertisements): a plain stand-in that plays no
// video and reports each one watched to the end, or skipped when the host's own call says so.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        // Host only: set to true to have the next video skipped; each video resets it.
        public static bool SkipNext;

        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult result = SkipNext ? ShowResult.Skipped : ShowResult.Finished;
            SkipNext = false;
            EngineHost.Post(() => showOptions.resultCallback?.Invoke(result));
        }
    }
}

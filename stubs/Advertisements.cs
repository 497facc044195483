// Stand-in for Unity Ads (UnityEngine.Advertisements): after Initialize every placement is ready; a shown video plays to its end and reports ShowResult.Finished. Prints "[ads] ...".
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static Advertisement() { Engine.Resetting += () => { isInitialized = false; ShownCount = 0; }; }

        /// <summary>
        /// isSupported is fixed at true in this stub, while Unity Ads reports whether the running
        /// platform supports ads at all.
        /// </summary>
        public static bool isSupported { get { return true; } }
        public static bool isInitialized { get; private set; }
        public static int ShownCount { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            if (isInitialized) return;
            isInitialized = true;
            Engine.Log("[ads] unity ads initialized (" + gameId + (testMode ? ", test mode" : "") + ")");
        }

        public static bool IsReady() { return IsReady("video"); }

        /// <summary>
        /// The placement is ready as soon as the stub is initialized, whereas Unity Ads reports
        /// ready only once that placement's ad has loaded.
        /// </summary>
        public static bool IsReady(string placementId) { return isInitialized; }

        public static void Show() { Show("video", null); }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            if (!isInitialized)
            {
                showOptions?.resultCallback?.Invoke(ShowResult.Failed);
                return;
            }
            ShownCount++;
            Engine.Log("[ads] unity ads video '" + placementId + "' played to its end");
            showOptions?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}

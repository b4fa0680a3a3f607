// Stand-in for Unity Ads (a video ad service): ads are ready once initialized, unless the host says
// they never are; showing one logs it and reports it finished at once.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        private static bool vIsInitialized;
        private static bool vIsNeverReady;

        static Advertisement()
        {
            EngineHost.OnReset += () =>
            {
                gameId = null;
                vIsInitialized = false;
                vIsNeverReady = false;
            };
        }

        // Host-side call, not part of Unity Ads: true makes every placement stay not ready.
        // Cleared by EngineHost.Reset.
        public static void SetNeverReady(bool parIsNeverReady)
        {
            vIsNeverReady = parIsNeverReady;
        }

        // The id given to the last Initialize (none before).
        public static string gameId { get; private set; }

        public static void Initialize(string parGameId)
        {
            gameId = parGameId;
            vIsInitialized = true;
        }

        public static bool IsReady(string parPlacementId)
        {
            return vIsInitialized && !vIsNeverReady;
        }

        public static void Show(string parPlacementId, ShowOptions parOptions)
        {
            bool locIsReady = IsReady(parPlacementId);
            Console.Error.WriteLine("[ads] show " + parPlacementId + (locIsReady ? string.Empty : " failed: not ready"));
            parOptions?.resultCallback?.Invoke(locIsReady ? ShowResult.Finished : ShowResult.Failed);
        }
    }
}

// Stand-in for Google Play Games (a sign-in and cloud save service): sign-in succeeds only when the
// host has given a cloud folder; saved games are files in that folder.
using System;
using System.IO;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static string vCloudFolder;
        private static bool vIsAuthenticated;

        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        static PlayGamesPlatform()
        {
            EngineHost.OnReset += () =>
            {
                vCloudFolder = null;
                vIsAuthenticated = false;
            };
        }

        private PlayGamesPlatform()
        {
            localUser = new LocalUser();
            SavedGame = new SavedGameClient();
        }

        // Host-side call, not part of the Play Games API: the folder that holds the saved games
        // (null: no cloud, sign-in fails). Cleared, with the sign-in, by EngineHost.Reset.
        public static void SetCloudFolder(string parFolder)
        {
            vCloudFolder = parFolder;
            if (parFolder == null)
            {
                vIsAuthenticated = false;
            }
        }

        internal static bool IsAuthenticated => vIsAuthenticated;
        internal static string CloudFolder => vCloudFolder;

        public ILocalUser localUser { get; }
        public SavedGameClient SavedGame { get; }

        public void SignOut()
        {
            vIsAuthenticated = false;
        }

        private class LocalUser : ILocalUser
        {
            public bool authenticated => vIsAuthenticated;

            public void Authenticate(Action<bool, string> parCallback)
            {
                if (vCloudFolder != null)
                {
                    Directory.CreateDirectory(vCloudFolder);
                    vIsAuthenticated = true;
                    parCallback?.Invoke(true, string.Empty);
                }
                else
                {
                    parCallback?.Invoke(false, "No cloud folder given by the host");
                }
            }
        }
    }

    // The base of src's Player; nothing reads a profile here.
    public class PlayGamesUserProfile
    {
        protected PlayGamesUserProfile(string parDisplayName, string parPlayerId, string parAvatarUrl)
        {
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    // Only named by CommonTypesUtil in src/, which no one calls.
    public enum ResponseStatus
    {
    }

    public enum DataSource
    {
        ReadCacheOrNetwork
    }

    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime
    }
}

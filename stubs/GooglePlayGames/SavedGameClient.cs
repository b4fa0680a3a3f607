// Stand-in for Google Play Games saved games (a cloud save service): each saved game is a file,
// named as the saved game, in the cloud folder the host gave. Each open, read and commit takes
// effect when called, and its callback runs on a later frame of the engine stand-in's loop, in call
// order; the answers still pending are dropped by EngineHost.Reset.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus
    {
        Success,
        AuthenticationError,
        BadInputError,
        InternalError
    }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
    }

    // Nothing reads a saved game's description, so an update carries none.
    public class SavedGameMetadataUpdate
    {
        public class Builder
        {
            public Builder WithUpdatedDescription(string parDescription)
            {
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate();
            }
        }
    }

    public class SavedGameClient
    {
        private static readonly Queue<KeyValuePair<int, Action>> vAnswers = new Queue<KeyValuePair<int, Action>>();

        static SavedGameClient()
        {
            EngineHost.OnReset += () => vAnswers.Clear();
            EngineHost.OnTweenUpdate += parDeltaTime =>
            {
                while (vAnswers.Count > 0 && vAnswers.Peek().Key < Time.frameCount)
                {
                    try
                    {
                        vAnswers.Dequeue().Value();
                    }
                    catch (Exception locException)
                    {
                        Engine.LogException(locException);
                    }
                }
            };
        }

        // Both sides of a conflict are the same file here, so the strategy has nothing to choose.
        public void OpenWithAutomaticConflictResolution(string parFilename, DataSource parSource,
            ConflictResolutionStrategy parStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> parCallback)
        {
            if (!PlayGamesPlatform.IsAuthenticated)
            {
                Answer(() => parCallback(SavedGameRequestStatus.AuthenticationError, null));
            }
            else if (string.IsNullOrEmpty(parFilename) || parFilename == "." || parFilename == ".."
                || parFilename.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                Answer(() => parCallback(SavedGameRequestStatus.BadInputError, null));
            }
            else
            {
                Answer(() => parCallback(SavedGameRequestStatus.Success, new Metadata(parFilename)));
            }
        }

        // A saved game never committed reads as no bytes.
        public void ReadBinaryData(ISavedGameMetadata parMetadata, Action<SavedGameRequestStatus, byte[]> parCallback)
        {
            string locPath = GetPath(parMetadata);
            if (locPath == null)
            {
                Answer(() => parCallback(SavedGameRequestStatus.AuthenticationError, null));
                return;
            }
            byte[] locBytes;
            try
            {
                locBytes = File.Exists(locPath) ? File.ReadAllBytes(locPath) : new byte[0];
            }
            catch (IOException)
            {
                Answer(() => parCallback(SavedGameRequestStatus.InternalError, null));
                return;
            }
            Answer(() => parCallback(SavedGameRequestStatus.Success, locBytes));
        }

        public void CommitUpdate(ISavedGameMetadata parMetadata, SavedGameMetadataUpdate parUpdate, byte[] parContent,
            Action<SavedGameRequestStatus, ISavedGameMetadata> parCallback)
        {
            string locPath = GetPath(parMetadata);
            if (locPath == null)
            {
                Answer(() => parCallback(SavedGameRequestStatus.AuthenticationError, null));
                return;
            }
            try
            {
                File.WriteAllBytes(locPath, parContent ?? new byte[0]);
            }
            catch (IOException)
            {
                Answer(() => parCallback(SavedGameRequestStatus.InternalError, null));
                return;
            }
            Answer(() => parCallback(SavedGameRequestStatus.Success, new Metadata(parMetadata.Filename)));
        }

        public void Delete(ISavedGameMetadata parMetadata)
        {
            string locPath = GetPath(parMetadata);
            if (locPath != null)
            {
                File.Delete(locPath);
            }
        }

        private static void Answer(Action parAnswer)
        {
            vAnswers.Enqueue(new KeyValuePair<int, Action>(Time.frameCount, parAnswer));
        }

        // Null when nobody is signed in.
        private static string GetPath(ISavedGameMetadata parMetadata)
        {
            return PlayGamesPlatform.IsAuthenticated ? Path.Combine(PlayGamesPlatform.CloudFolder, parMetadata.Filename) : null;
        }

        private class Metadata : ISavedGameMetadata
        {
            public Metadata(string parFilename)
            {
                Filename = parFilename;
            }

            public string Filename { get; }
        }
    }
}

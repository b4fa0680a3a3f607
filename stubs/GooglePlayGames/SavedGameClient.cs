// Stand-in for Google Play Games saved games (a cloud save service): each saved game is a file,
// named as the saved game, in the cloud folder the host gave. Callbacks run at once.
using System;
using System.IO;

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
        // Both sides of a conflict are the same file here, so the strategy has nothing to choose.
        public void OpenWithAutomaticConflictResolution(string parFilename, DataSource parSource,
            ConflictResolutionStrategy parStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> parCallback)
        {
            if (!PlayGamesPlatform.IsAuthenticated)
            {
                parCallback(SavedGameRequestStatus.AuthenticationError, null);
            }
            else if (string.IsNullOrEmpty(parFilename) || parFilename == "." || parFilename == ".."
                || parFilename.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                parCallback(SavedGameRequestStatus.BadInputError, null);
            }
            else
            {
                parCallback(SavedGameRequestStatus.Success, new Metadata(parFilename));
            }
        }

        // A saved game never committed reads as no bytes.
        public void ReadBinaryData(ISavedGameMetadata parMetadata, Action<SavedGameRequestStatus, byte[]> parCallback)
        {
            string locPath = GetPath(parMetadata);
            if (locPath == null)
            {
                parCallback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            byte[] locBytes;
            try
            {
                locBytes = File.Exists(locPath) ? File.ReadAllBytes(locPath) : new byte[0];
            }
            catch (IOException)
            {
                parCallback(SavedGameRequestStatus.InternalError, null);
                return;
            }
            parCallback(SavedGameRequestStatus.Success, locBytes);
        }

        public void CommitUpdate(ISavedGameMetadata parMetadata, SavedGameMetadataUpdate parUpdate, byte[] parContent,
            Action<SavedGameRequestStatus, ISavedGameMetadata> parCallback)
        {
            string locPath = GetPath(parMetadata);
            if (locPath == null)
            {
                parCallback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            try
            {
                File.WriteAllBytes(locPath, parContent ?? new byte[0]);
            }
            catch (IOException)
            {
                parCallback(SavedGameRequestStatus.InternalError, null);
                return;
            }
            parCallback(SavedGameRequestStatus.Success, new Metadata(parMetadata.Filename));
        }

        public void Delete(ISavedGameMetadata parMetadata)
        {
            string locPath = GetPath(parMetadata);
            if (locPath != null)
            {
                File.Delete(locPath);
            }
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

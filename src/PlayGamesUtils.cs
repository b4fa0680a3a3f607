/*
 * Wraps the Google Play Games saved-game API in three asynchronous file operations that all go
 * through one private opener. Writing and reading first check that the local user is
 * authenticated. They then open the named save and, only when the open succeeds, chain a commit or
 * a binary read whose outcome goes to the caller's callback. Deleting skips the authentication
 * check and reports nothing back; it only logs a failed open. Results arrive later through
 * callbacks, so the work may not be finished when a method returns.
 */
using System;
using System.Globalization;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

namespace Tordalor {
    public static class PlayGamesUtils {
        /// <summary>
        /// Reads from the cache or the network. When local and cloud copies conflict, it keeps the
        /// one with the longest playtime, so a more recent save with less playtime loses.
        /// </summary>
        private static void OpenFile(string parSaveFilename, Action<SavedGameRequestStatus, ISavedGameMetadata> parCallback) {
            Debug.Log("[PlayGameUtils] Open file " + parSaveFilename);
            var playGamesPlatformSavedGame = PlayGamesPlatform.Instance.SavedGame;
            playGamesPlatformSavedGame.OpenWithAutomaticConflictResolution(parSaveFilename,
                DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime,
                parCallback);
        }
    
        public static void WriteFile(string parFilename, byte[] parContent, Action<bool> parCallback = null) {
            if(Social.localUser.authenticated) {
                // The commit runs only inside a successful open because it needs the metadata
                // handle that the open returns.
                OpenFile(parFilename, (parOpenRequestStatus, parMetadata) => {
                    if(parOpenRequestStatus == SavedGameRequestStatus.Success) {
                        var builder = new SavedGameMetadataUpdate.Builder();
                        
                        // The description holds the local time formatted with the invariant
                        // culture, so its format does not depend on the device locale.
                        SavedGameMetadataUpdate update = builder.WithUpdatedDescription("Saved at " + DateTime.Now.ToString(CultureInfo.InvariantCulture)).Build();
                        ((PlayGamesPlatform)Social.Active).SavedGame.CommitUpdate(parMetadata, update, parContent, 
                            (parCommitRequestStatus, parGameMetadata) => {
                                bool success = false;
                                if(parCommitRequestStatus == SavedGameRequestStatus.Success) {
                                    success = true;
                                }
                                else {
                                    Debug.LogError("Error when saving file '" + parMetadata.Filename + "'.");
                                }

                                // The callback is optional. This method invokes it once on each of
                                // its paths: not authenticated, failed open, and commit result.
                                parCallback?.Invoke(success);
                            });
                    }
                    else {
                        Debug.LogError("Error when opening file '" + parFilename + "'.");
                        parCallback?.Invoke(false);
                    }
                });
            }
            else {
                // Without an authenticated user this fails at once, without calling the platform.
                parCallback?.Invoke(false);
            }
        }

        public static void ReadFile(string parFilename, Action<bool, byte[]> parCallback) {
            if(Social.localUser.authenticated) {
                OpenFile(parFilename, (parOpenRequestStatus, parMetadata) => {
                    Debug.Log("[PlayGamesUtils] Opened file " + parFilename);
                    if(parOpenRequestStatus == SavedGameRequestStatus.Success) {
                        ((PlayGamesPlatform)Social.Active).SavedGame.ReadBinaryData(parMetadata,
                            (parReadRequestStatus, parBytes) => {
                                bool success = false;
                                if(parReadRequestStatus == SavedGameRequestStatus.Success) {
                                    success = true;
                                }
                                else {
                                    Debug.LogError("Error when trying to read from file '" + parMetadata.Filename + "'.");
                                }
                                // The bytes are passed through even on failure, whatever the read
                                // returned.
                                parCallback?.Invoke(success, parBytes);
                            });
                    }
                    else {
                        Debug.LogError("Error when opening file '" + parFilename + "'.");
                        // A failed open yields null bytes while an unauthenticated call yields an
                        // empty array, so callers must handle both.
                        parCallback?.Invoke(false, null);
                    }
                });
            }
            else {
                parCallback?.Invoke(false, new byte[] {});
            }
        }

        /// <summary>
        /// Has no authentication check and no callback, so the caller cannot learn whether the
        /// delete happened.
        /// </summary>
        public static void DeleteFile(string parFilename) {
            OpenFile(parFilename, (parOpenRequestStatus, parMetadata) => {
                if(parOpenRequestStatus == SavedGameRequestStatus.Success) {
                    PlayGamesPlatform.Instance.SavedGame.Delete(parMetadata);
                }
                else {
                    Debug.LogError("Error when opening file '" + parFilename + "'.");
                }
            });
        }
    }
}

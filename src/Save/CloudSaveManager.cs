/*
 * Keeps the player's profile and per-level saves consistent between the local SaveManager and
 * Google Play Games cloud files, which it reaches through PlayGamesUtils. SyncWithCloud starts two
 * coroutines. One reads the cloud profile, merges it with the local profile and writes the result
 * to both sides. The other reads the two last-modification files, queues each level whose
 * timestamps differ or that exists on only one side, and then merges or downloads each queued
 * level. Every cloud read and write goes through ReadFileFromCloud or WriteFileToCloud, which keep
 * a pending-call counter that IsBusy combines with the isSyncing flag.
 */
using Tordalor.Levels;
using Tordalor.Services;
using Tordalor.Utils;
using GooglePlayGames;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Tordalor.Save
{
    public class CloudSaveManager : MonoBehaviour
    {
        /// <summary>
        /// Cloud file name that the profile JSON is read from and written to.
        /// </summary>
        private const string PROFILE_FILENAME = "PROFILE";

        /// <summary>
        /// Levels that FetchLevelsModificationsFromCloud found either with differing timestamps on
        /// both sides or only locally; each entry is removed once its per-level sync callback runs.
        /// </summary>
        private List<LevelId> levelsToSync;
        /// <summary>
        /// Levels listed only in the cloud timestamps; SyncLevelsWithCloud downloads them and then
        /// empties this list.
        /// </summary>
        private List<LevelId> levelsToSaveLocally;
        private bool isSyncing;
        /// <summary>
        /// Number of cloud reads and writes whose callbacks have not finished; it is changed only
        /// through Interlocked.
        /// </summary>
        private int ongoingAsyncTasksCount;
        private SaveManager saveManager;

        /// <summary>
        /// Must run before any sync, since it creates the queues the sync fills; calling it again
        /// resets both flags and drops anything already queued.
        /// </summary>
        public void Initialize(SaveManager parSaveManager)
        {
            this.saveManager = parSaveManager;
            this.isSyncing = false;
            this.ongoingAsyncTasksCount = 0;
            this.levelsToSync = new List<LevelId>();
            this.levelsToSaveLocally = new List<LevelId>();
        }

        /// <summary>
        /// The coroutines only start here and go on running after this method returns, so isSyncing
        /// stays true until the levels coroutine has started its last cloud calls; the pending-task
        /// counter covers those.
        /// </summary>
        public void SyncWithCloud()
        {
            this.isSyncing = true;

            StartCoroutine(this.SyncProfileWithCloud());
            StartCoroutine(this.SyncLevelsWithCloud());
        }

        private IEnumerator SyncLevelsWithCloud()
        {
            Debug.Log("[SaveManager] Started to sync levels with cloud");

            // One slot per fetch, for normal and infinite levels. Each callback releases its slot
            // whether the read succeeded or not, and the WaitUntil below polls every frame until
            // both fetches have answered.
            int locRemainingWorkItems = 2;
            this.FetchLevelsModificationsFromCloud(false, parHasSucceeded =>
            {
                Interlocked.Decrement(ref locRemainingWorkItems);
            });
            this.FetchLevelsModificationsFromCloud(true, parHasSucceeded =>
            {
                Interlocked.Decrement(ref locRemainingWorkItems);
            });
            yield return new WaitUntil(() => locRemainingWorkItems == 0);

            Debug.Log("[SaveManager] Levels to sync : " + this.levelsToSync.Count);
            // Iterates over a copy because each completion callback removes its level from
            // levelsToSync, and changing a list while it is being enumerated would throw.
            List<LevelId> locLevelsToSync = this.levelsToSync.Clone();
            foreach (LevelId locLevelId in locLevelsToSync)
            {
                this.SyncLevelWithCloud(locLevelId, () =>
                {
                    this.levelsToSync.Remove(locLevelId);
                });
            }
            foreach (LevelId locLevelId in this.levelsToSaveLocally)
            {
                this.LoadLevelFromCloud(locLevelId);
            }
            // Once loaded they are local too, so a later sync merges them instead.
            this.levelsToSaveLocally.Clear();
            this.isSyncing = false;
        }

        /// <summary>
        /// Reads the level's cloud file, merges it with the local save field by field, stores the
        /// result locally and writes it back to the same cloud file. parCallback runs after that
        /// write finishes, or right away when the read fails.
        /// </summary>
        public void SyncLevelWithCloud(LevelId parLevelId, Action parCallback = null)
        {
            string locFilename = parLevelId.GetSaveFileName();
            this.ReadFileFromCloud(locFilename, (parHasSucceeded, parContent) =>
            {
                if (parHasSucceeded)
                {
                    // A null content is logged as empty text; after parsing it gives no cloud
                    // save, so the merge keeps the local save as it is.
                    Debug.Log("[SaveManager] Loaded level " + parLevelId.GetSaveFileName() + " from GPGS : " + Encoding.UTF8.GetString(parContent ?? new byte[0]));
                    LevelSave locCloudLevelSave = this.GetLevelSaveFromBytes(parContent);
                    LevelSave locLocalLevelSave = this.saveManager.LevelsSaves[parLevelId];
                    LevelSave locNewLevelSave = this.MergeLevelSaves(locCloudLevelSave, locLocalLevelSave);
                    this.saveManager.SaveLevelLocally(locNewLevelSave);

                    // The write is started inside the read callback, so the task counter rises
                    // before the read's decrement and IsBusy never drops to false between the two
                    // calls.
                    this.SaveLevelToCloud(locFilename, this.GetBytesFromLevelSave(locNewLevelSave), parHasWriteSucceeded =>
                    {
                        parCallback?.Invoke();
                    });
                }
                else
                {
                    parCallback?.Invoke();
                }
            });
        }

        /// <summary>
        /// Uploads one level without reading the cloud first, so it replaces whatever the cloud
        /// file held; the outcome is only logged.
        /// </summary>
        public void SaveLevel(LevelSave parLevelSave)
        {
            byte[] locContent = parLevelSave.GetJsonBytes();
            string locFilename = parLevelSave.Id.GetSaveFileName();
            this.WriteFileToCloud(locFilename, locContent, parHasSucceeded =>
            {
                if (parHasSucceeded)
                {
                    Debug.Log("[SaveManager] Saved level " + locFilename);
                }
                else
                {
                    Debug.LogError("[SaveManager] Error when saving level " + locFilename);
                }
            });
        }

        private void SaveLevelToCloud(string parFilename, byte[] parContent, Action<bool> parCallback = null)
        {
            this.WriteFileToCloud(parFilename, parContent, parCallback);
        }

        /// <summary>
        /// Downloads a level that exists only in the cloud, adds or replaces it in
        /// SaveManager.LevelsSaves, and then stores it locally.
        /// </summary>
        private void LoadLevelFromCloud(LevelId parLevelId)
        {
            string locFilename = parLevelId.GetSaveFileName();
            this.ReadFileFromCloud(locFilename, (parHasSucceeded, parContent) =>
            {
                // The success flag is not checked here; only a content that yields no save ends
                // the callback early.
                LevelSave locLevelSave = this.GetLevelSaveFromBytes(parContent);
                if (locLevelSave == null)
                {
                    return;
                }
                var locLevelsSaves = this.saveManager.LevelsSaves;
                if (locLevelsSaves.ContainsKey(locLevelSave.Id))
                {
                    locLevelsSaves[locLevelSave.Id] = locLevelSave;
                }
                else
                {
                    locLevelsSaves.Add(locLevelSave.Id, locLevelSave);
                }
                this.saveManager.SaveLevelLocally(locLevelSave);
            });
        }

        /// <summary>
        /// Uploads an already serialized timestamps file under the given name, without a callback.
        /// </summary>
        public void SaveLastModificationsByLevel(string parFileName, byte[] parContent)
        {
            this.WriteFileToCloud(parFileName, parContent);
        }

        public void SaveProfile(Profile parProfile)
        {
            this.WriteFileToCloud(PROFILE_FILENAME, parProfile.GetJsonBytes());
        }

        /// <summary>
        /// The read starts at once, and yield return null only ends the coroutine on the next frame
        /// without waiting for it. On a failed read or an empty file the local profile is uploaded
        /// unchanged; otherwise the merged profile is stored locally and uploaded.
        /// </summary>
        public IEnumerator SyncProfileWithCloud()
        {
            this.ReadFileFromCloud(PROFILE_FILENAME, (parHasSucceeded, parContent) =>
            {
                if (parHasSucceeded && parContent != null && !Encoding.UTF8.GetString(parContent).Equals(string.Empty))
                {
                    Debug.Log("[SaveManager] Loaded profile from GPGS : " + Encoding.UTF8.GetString(parContent));
                    Profile locCloudProfile = JsonConvert.DeserializeObject<Profile>(Encoding.UTF8.GetString(parContent));
                    Profile locLocalProfile = this.saveManager.Profile;

                    // The cloud profile is passed first, so the skin comes from it, while the
                    // lives and charge times come from the local profile.
                    Profile locNewProfile = this.MergeProfiles(locCloudProfile, locLocalProfile);
                    this.saveManager.SaveProfileLocally(locNewProfile);
                    this.SaveProfile(locNewProfile);
                }
                else
                {
                    this.SaveProfile(this.saveManager.Profile);
                }
            });
            yield return null;
        }

        /// <summary>
        /// If one profile is null, the other is returned unchanged. Otherwise the world and level
        /// come together from the profile further on, and coins and gems each take the maximum.
        /// For example, coins 120 against 80 gives 120. The skin comes from the first profile, or
        /// from the default skin when it has none.
        /// </summary>
        private Profile MergeProfiles(Profile parProfileA, Profile parProfileB)
        {
            if(parProfileA is null)
            {
                return parProfileB;
            }

            if (parProfileB is null)
            {
                return parProfileA;
            }

            // The further position is kept whole: the higher world, or the higher level in the
            // same world.
            Profile locFurtherProfile = parProfileA.CurrentWorldId != parProfileB.CurrentWorldId
                ? (parProfileA.CurrentWorldId > parProfileB.CurrentWorldId ? parProfileA : parProfileB)
                : (parProfileA.CurrentWorldLevelId > parProfileB.CurrentWorldLevelId ? parProfileA : parProfileB);
            int locNewCurrentWorldId = locFurtherProfile.CurrentWorldId;
            int locNewCurrentWorldLevelId = locFurtherProfile.CurrentWorldLevelId;
            string locNewAvatarSkinId = parProfileA.SelectedAvatarSkinId != null ? parProfileA.SelectedAvatarSkinId : LocatorService.Get<AvatarSkinService>().GetDefaultSkin().Id;
            int locNewCoinsCount = Math.Max(parProfileA.CoinsCount, parProfileB.CoinsCount);
            // Lives and their charge start times, for both flag values, come only from the second
            // profile. Owned skins are the union of both lists, and Union drops duplicates.
            return new Profile(locNewAvatarSkinId, locNewCurrentWorldId, locNewCurrentWorldLevelId, locNewCoinsCount,
                Math.Max(parProfileA.GemsCount, parProfileB.GemsCount), parProfileB.GetCurrentLifesCount(false), parProfileB.GetCurrentLifesCount(true),
                parProfileB.GetLastLifeChargeStartTime(false), parProfileB.GetLastLifeChargeStartTime(true),
                parProfileA.OwnedSkinIds.Union(parProfileB.OwnedSkinIds).ToList());
        }

        /// <summary>
        /// True while a sync is starting or while any cloud read or write has not finished its
        /// callback.
        /// </summary>
        public bool IsBusy()
        {
            return this.isSyncing || this.ongoingAsyncTasksCount > 0;
        }

        /// <summary>
        /// Every cloud write goes through here, so each one is counted by IsBusy.
        /// </summary>
        private void WriteFileToCloud(string parFilename, byte[] parContent, Action<bool> parCallback = null)
        {
            Debug.Log("[SaveManager] Write to " + parFilename);
            this.IncrementAsyncTasksCount();
            PlayGamesUtils.WriteFile(parFilename, parContent, parHasSucceeded =>
            {
                parCallback?.Invoke(parHasSucceeded);
                // Lowered only after the callback has returned, so any cloud call started inside
                // the callback has already raised the counter.
                this.DecrementAsyncTasksCount();
            });
        }

        private void ReadFileFromCloud(string parFilename, Action<bool, byte[]> parCallback = null)
        {
            Debug.Log("[SaveManager] Read from " + parFilename);
            this.IncrementAsyncTasksCount();
            // The decrement runs even when the callback throws, so IsBusy cannot stay true.
            PlayGamesUtils.ReadFile(parFilename, (parHasSucceeded, parContent) =>
            {
                try
                {
                    parCallback?.Invoke(parHasSucceeded, parContent);
                }
                finally
                {
                    this.DecrementAsyncTasksCount();
                }
            });
        }

        /// <summary>
        /// Keeps the best of each field: the highest stars, coins and distance, and completed if
        /// either side is. For example, a cloud save with 2 stars and 40 distance and a local save
        /// with 3 stars and 25 distance give 3 stars and 40. The id is taken from the cloud save.
        /// </summary>
        private LevelSave MergeLevelSaves(LevelSave parCloudLevelSave, LevelSave parLocalLevelSave)
        {
            // A level never saved to the cloud reads as no save: the local one is sent as it is.
            if (parCloudLevelSave is null)
            {
                return parLocalLevelSave;
            }
            LevelId locId = parCloudLevelSave.Id;
            int locNewStarsCount = Math.Max(parCloudLevelSave.StarsCount, parLocalLevelSave.StarsCount);
            int locNewCoinsCount = Math.Max(parCloudLevelSave.CoinsCount, parLocalLevelSave.CoinsCount);
            int locNewTraveledDistance = Math.Max(parCloudLevelSave.TraveledDistance, parLocalLevelSave.TraveledDistance);
            bool locIsCompleted = parCloudLevelSave.IsCompleted || parLocalLevelSave.IsCompleted;
            return new LevelSave(locId, locIsCompleted, locNewStarsCount, locNewCoinsCount, locNewTraveledDistance);
        }

        /// <summary>
        /// Reads the cloud timestamp file for normal or infinite levels, reconciles it with the
        /// matching local dictionary, fills the two queues and then saves the local dates.
        /// parCallback gets the read's success flag; after a failed read nothing is queued or
        /// changed.
        /// </summary>
        private void FetchLevelsModificationsFromCloud(bool parIsInfinite, Action<bool> parCallback = null)
        {
            string locFilename = parIsInfinite ? SaveManager.LAST_MODIFICATIONS_BY_INFINITE_LEVEL : SaveManager.LAST_MODIFICATIONS_BY_LEVEL;
            var locLocalDictionary = parIsInfinite ? this.saveManager.LastModificationsByInfiniteLevel : this.saveManager.LastModificationsByLevel;
            // The list objects are captured here, so if Initialize replaces them before the read
            // returns, the callback still fills these earlier lists.
            var locLevelsToSync = this.levelsToSync;
            var locLevelsToSaveLocally = this.levelsToSaveLocally;

            this.ReadFileFromCloud(locFilename, (parHasSucceeded, parContent) =>
            {
                Debug.Log("Finished reading file " + locFilename);

                if (parHasSucceeded)
                {
                    string locContent = Encoding.UTF8.GetString(parContent);

                    Dictionary<LevelId, DateTime> locCloudDictionary = new Dictionary<LevelId, DateTime>();
                    try
                    {
                        // An empty cloud file holds no level, so every local level is queued below.
                        if (!string.IsNullOrEmpty(locContent))
                        {
                            locCloudDictionary = this.saveManager.ParseLastModificationsString(locContent);
                        }
                    }
                    catch (Exception)
                    {
                        Debug.LogWarning("Delete file on the cloud");
                    }

                    foreach (var item in locCloudDictionary.Keys)
                    {
                        var cloudDate = locCloudDictionary[item];
                        if (locLocalDictionary.ContainsKey(item))
                        {
                            var localDate = locLocalDictionary[item];
                            // Differing dates queue the level for a merge and set the local date
                            // to the earlier of the two; for example, ticks 500 in the cloud and
                            // 700 locally leave 500 locally.
                            if(cloudDate != localDate)
                            {
                                locLevelsToSync.Add(item);
                                locLocalDictionary[item] = new DateTime(Math.Min(cloudDate.Ticks, localDate.Ticks));
                            }
                        }
                        else
                        {
                            // The level exists only in the cloud, so it is queued for download and
                            // its cloud date is copied into the local dictionary.
                            locLevelsToSaveLocally.Add(item);
                            locLocalDictionary.Add(item, cloudDate);
                        }
                    }

                    // Levels found only in the local dictionary are queued for upload; levels the
                    // loop above added to it are in the cloud dictionary and so are skipped here.
                    foreach (var item in locLocalDictionary.Keys)
                    {
                        if (locCloudDictionary.ContainsKey(item) == false)
                        {
                            locLevelsToSync.Add(item);
                            locCloudDictionary[item] = locLocalDictionary[item];
                        }
                    }

                    // Runs after both the normal and the infinite reads, once their local
                    // dictionary has been updated.
                    this.saveManager.SaveLastModificationsByLevel();
                }

                parCallback?.Invoke(parHasSucceeded);
            });
        }

        /// <summary>
        /// Null bytes give null; otherwise the UTF-8 JSON is mapped through the LevelSave
        /// constructor parameter names that GetJsonBytes writes.
        /// </summary>
        private LevelSave GetLevelSaveFromBytes(byte[] parLevelSaveBytes)
        {
            if(parLevelSaveBytes is null)
            {
                return null;
            }
            return JsonConvert.DeserializeObject<LevelSave>(Encoding.UTF8.GetString(parLevelSaveBytes));
        }

        /// <summary>
        /// Interlocked keeps the count exact even if PlayGamesUtils runs callbacks off the main
        /// thread.
        /// </summary>
        private void IncrementAsyncTasksCount()
        {
            Interlocked.Increment(ref this.ongoingAsyncTasksCount);
        }

        private void DecrementAsyncTasksCount()
        {
            Interlocked.Decrement(ref this.ongoingAsyncTasksCount);
        }

        private byte[] GetBytesFromLevelSave(LevelSave parLevelSave)
        {
            return parLevelSave.GetJsonBytes();
        }
    }
}

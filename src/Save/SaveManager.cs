/*
 * Persists player progress, options and the app version through the located save service. It also
 * passes level bests, profile changes and per-level modification times to the cloud save manager.
 * Initialize must run first: it loads the two modification-time maps, reads every level's stored
 * bests into levelsSaves, builds the profile, then initializes the cloud manager with this
 * instance. The profile's coin total is seeded from those level bests. Level values are written
 * through SetValueIfGreater, and each accepted write stamps the level's time in one of two maps,
 * one for infinite levels and one for all others. Both maps are serialized as
 * "id:timestamp|id:timestamp" text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Tordalor.Levels;
using Tordalor.Services;
using Tordalor.Utils;
using UnityEngine;
using UnityEngine.Serialization;

namespace Tordalor.Save
{
    public class SaveManager : MonoBehaviour
    {
        /// <summary>
        /// Receives level bests, profile changes and the serialized modification maps, and also
        /// answers IsBusy and runs cloud sync.
        /// </summary>
        [SerializeField] private CloudSaveManager cloudSaveManager;
        
        /// <summary>
        /// Storage keys for profile values; each of these is read while LoadProfile builds the
        /// profile and written by SaveProfileLocally.
        /// </summary>
        private const string CURRENT_WORLD_ID = "CURRENT_WORLD_ID";
        private const string CURRENT_WORLD_LEVEL_ID = "CURRENT_WORLD_LEVEL_ID";
        private const string TOTAL_COLLECTED_COINS_COUNT = "TOTAL_COLLECTED_COINS_COUNT";
        private const string GEMS_COUNT = "GEMS_COUNT";
        private const string SELECTED_AVATAR_SKIN_ID = "SELECTED_AVATAR_SKIN_ID";
        private const string LIVES_COUNT = "LIVES_COUNT";
        private const string LIVES_COUNT_INFINITE = "LIVES_COUNT_INFINITE";
        private const string LAST_LIFE_CHARGE_START_TIME = "LAST_LIFE_CHARGE_START_TIME";
        private const string LAST_LIFE_CHARGE_START_TIME_INFINITE = "LAST_LIFE_CHARGE_START_TIME_INFINITE";
        private const string OWNED_SKIN_IDS = "OWNED_SKIN_IDS";
        /// <summary>
        /// Public keys for the two modification-time maps; the same strings go to the cloud manager
        /// as the identifier for each map's bytes.
        /// </summary>
        public const string LAST_MODIFICATIONS_BY_LEVEL = "LAST_MODIFICATIONS_BY_LEVEL";
        public const string LAST_MODIFICATIONS_BY_INFINITE_LEVEL = "LAST_MODIFICATIONS_BY_INFINITE_LEVEL";
        
        /// <summary>
        /// Option keys, read by LoadOptions and written by SaveOptions.
        /// </summary>
        private const string SENSIBILITY = "SENSIBILITY";
        private const string CONTROLS_DIRECTION = "CONTROLS_DIRECTION";
        private const string MUSIC_VOLUME = "MUSIC_VOLUME";
        private const string SOUNDS_VOLUME = "SOUNDS_VOLUME";
        
        private const string LAST_APP_VERSION = "LAST_APP_VERSION";

        private SaveService saveService;
        private LevelPicker levelPicker;

        private Profile profile;
        /// <summary>
        /// One entry per level returned by the level picker, holding its stored values;
        /// SaveLevelLocally replaces an entry after each save.
        /// </summary>
        private Dictionary<LevelId, LevelSave> levelsSaves;
        
        /// <summary>
        /// UTC time of each level's last accepted save from SaveLevel; infinite levels use the
        /// second map so the two serialize under separate keys.
        /// </summary>
        private Dictionary<LevelId, DateTime> lastModificationsByLevel;
        private Dictionary<LevelId, DateTime> lastModificationsByInfiniteLevel;

        /// <summary>
        /// Checked by SaveLevel and SaveProfile before they pass data to the cloud manager.
        /// </summary>
        private bool doesEnableCloudSave;


        /// <summary>
        /// Must be called before any other member, since every path uses saveService. Order
        /// matters: LoadProfile sums coins over levelsSaves, so LoadAllLevels has to run first.
        /// LoadProfile also fetches AvatarSkinService and LifeService from LocatorService, which
        /// must already be provided.
        /// </summary>
        public void Initialize(SaveService parSaveService, LevelPicker parLevelPicker, bool parDoesEnableCloudSave)
        {
            saveService = parSaveService;
            levelPicker = parLevelPicker;
            doesEnableCloudSave = parDoesEnableCloudSave;
            lastModificationsByLevel = LoadLastModificationsByLevel(LAST_MODIFICATIONS_BY_LEVEL);
            lastModificationsByInfiniteLevel = LoadLastModificationsByLevel(LAST_MODIFICATIONS_BY_INFINITE_LEVEL);
            LoadAllLevels();
            profile = LoadProfile();
            cloudSaveManager.Initialize(this);
        }

        public void SyncWithCloud()
        {
            cloudSaveManager.SyncWithCloud();
        }

        public void SaveLevel(LevelSave parLevelSave)
        {
            if (parLevelSave == null)
            {
                return;
            }

            //Update last modification date
            var now = DateTime.UtcNow;
            // True when at least one stored value was raised; only then is the level's time
            // stamped and both modification maps persisted.
            var didSaveLevelLocally = SaveLevelLocally(parLevelSave);
            if (didSaveLevelLocally)
            {
                UpdateLastModificationByLevel(parLevelSave, now);
                SaveLastModificationsByLevel();
            }

            // Flushes on every non-null call, even when nothing was raised.
            saveService.Save();

            if (didSaveLevelLocally && doesEnableCloudSave)
            {
                // Cloud gets the level's best, and only when this save improved it.
                cloudSaveManager.SaveLevel(levelsSaves[parLevelSave.Id]);
            }
        }

        /// <summary>
        /// The local write reports whether any profile value differed from storage; the cloud copy
        /// follows only on such a change with cloud save enabled.
        /// </summary>
        public void SaveProfile(Profile parProfile)
        {
            var didSaveProfileLocally = SaveProfileLocally(parProfile);
            if (didSaveProfileLocally && doesEnableCloudSave)
            {
                cloudSaveManager.SaveProfile(parProfile);
            }
        }

        /// <summary>
        /// Assigns a fresh dictionary, so a reference obtained earlier from LevelsSaves keeps the
        /// old contents.
        /// </summary>
        public void LoadAllLevels()
        {
            levelsSaves = LoadLevels();
        }

        /// <summary>
        /// Reads the old value as an int, stores it under the new key and removes the old key; an
        /// absent old key makes this a no-op. No Save() happens here; SaveChanges flushes.
        /// </summary>
        public void RenameIntKey(string parOldKey, string parNewKey)
        {
            if (saveService.HasKey(parOldKey))
            {
                var value = saveService.GetInt(parOldKey);
                saveService.SetValue(parNewKey, value);
                saveService.DeleteKey(parOldKey);
            }
        }

        public void DeleteKey(string parKey)
        {
            saveService.DeleteKey(parKey);
        }

        public void SaveChanges()
        {
            saveService.Save();
        }

        /// <summary>
        /// The |= operator does not short-circuit, so all four setters run even after one reports a
        /// change; storage is flushed only if any value differed.
        /// </summary>
        public void SaveOptions(Options parOptions)
        {
            bool optionsChanged = saveService.SetValueIfDifferent(SENSIBILITY, parOptions.Sensibility);
            optionsChanged |= saveService.SetValueIfDifferent(CONTROLS_DIRECTION, parOptions.ControlsDirection);
            optionsChanged |= saveService.SetValueIfDifferent(MUSIC_VOLUME, parOptions.MusicVolume);
            optionsChanged |= saveService.SetValueIfDifferent(SOUNDS_VOLUME, parOptions.SoundsVolume);

            if (optionsChanged)
            {
                saveService.Save();
            }
        }



        /// <summary>
        /// These readers default a missing key to 0, unlike IsCompleted, which uses -1 to detect
        /// absence.
        /// </summary>
        private int GetInfiniteLongestDistance(LevelId parLevelId)
        {
            return saveService.GetInt(GetInfiniteLongestDistanceKey(parLevelId), 0);
        }

        private int GetCollectedStarsCountForLevel(LevelId parLevelId)
        {
            return saveService.GetInt(GetLevelStarsCountKey(parLevelId), 0);
        }

        private int GetCollectedCoinsCountForLevel(LevelId parLevelId)
        {
            return saveService.GetInt(GetLevelCoinsCountKey(parLevelId), 0);
        }

        /// <summary>
        /// A level is complete when its key exists with a non-negative value: the -1 default marks
        /// absence, so a stored 0 still counts. Non-infinite levels are judged by the coins key
        /// alone, infinite levels by the longest-distance key.
        /// </summary>
        public bool IsCompleted(LevelId parLevelId)
        {
            return parLevelId.LevelType == LevelType.INFINITE 
                ? saveService.GetInt(GetInfiniteLongestDistanceKey(parLevelId), -1) >= 0
                : saveService.GetInt(GetLevelCoinsCountKey(parLevelId), -1) >= 0;
        }

        public bool IsBusy()
        {
            return cloudSaveManager.IsBusy();
        }

        public string LoadLastAppVersion()
        {
            return saveService.GetString(LAST_APP_VERSION);
        }

        /// <summary>
        /// Written and flushed at once.
        /// </summary>
        public void SaveLastAppVersion(string parVersion)
        {
            saveService.SetValue(LAST_APP_VERSION, parVersion);
            saveService.Save();
        }



        /// <summary>
        /// Builds one LevelSave per level from the level picker; Dictionary.Add throws if two
        /// descriptors share an id.
        /// </summary>
        private Dictionary<LevelId, LevelSave> LoadLevels()
        {
            Dictionary<LevelId, LevelSave> newLevelsSaves = new Dictionary<LevelId, LevelSave>();

            foreach (var levelDescriptor in levelPicker.GetAllLevels())
            {
                var levelId = levelDescriptor.Id;
                LevelSave levelSave = LoadLevelLocally(levelId);
                newLevelsSaves.Add(levelSave.Id, levelSave);
            }

            return newLevelsSaves;
        }

        /// <summary>
        /// Non-infinite levels fill stars and coins and leave distance at 0; infinite levels fill
        /// only distance.
        /// </summary>
        private LevelSave LoadLevelLocally(LevelId parLevelId)
        {
            var starsCount = 0;
            var coinsCount = 0;
            var traveledDistance = 0;
            var isComplete = IsCompleted(parLevelId);
            if (parLevelId.LevelType != LevelType.INFINITE) 
            {
                starsCount = GetCollectedStarsCountForLevel(parLevelId);
                coinsCount = GetCollectedCoinsCountForLevel(parLevelId);
            }
            else
            {
                traveledDistance = GetInfiniteLongestDistance(parLevelId);
            }

            return new LevelSave(parLevelId, isComplete, starsCount, coinsCount, traveledDistance);
        }

        /// <summary>
        /// A missing key gives an empty map. If parsing throws for any reason, such as a malformed
        /// entry or a repeated level id, the warning is logged, the stored key is deleted and an
        /// empty map is returned, so the history under that key is dropped.
        /// </summary>
        private Dictionary<LevelId, DateTime> LoadLastModificationsByLevel(string parLevelPrefKey)
        {
            var lastLevelModifications = new Dictionary<LevelId, DateTime>();
            string lastModificationsString = saveService.GetString(parLevelPrefKey, null);
            if (lastModificationsString != null)
            {
                try
                {
                    lastLevelModifications = ParseLastModificationsString(lastModificationsString);
                }
                catch (Exception)
                {
                    Debug.LogWarning("Delete translation key " + parLevelPrefKey + " with content " + lastModificationsString);
                    saveService.DeleteKey(parLevelPrefKey);
                }
            }

            return lastLevelModifications;
        }

        /// <summary>
        /// Splits entries on '|' and each entry on ':' into a level id string and a Unix timestamp,
        /// reversing ConvertLastModificationsByLevelsToString. Any malformed part throws an index,
        /// parse or duplicate-key exception to the caller; an empty input also throws, because its
        /// single empty entry has no world id part.
        /// </summary>
        public Dictionary<LevelId, DateTime> ParseLastModificationsString(string parLastModificationsByLevelString)
        {
            Debug.Log("[SaveManager] ParseLastModificationsString: " + parLastModificationsByLevelString);
            var lastLevelModifications = new Dictionary<LevelId, DateTime>();
            var levelToDateString = parLastModificationsByLevelString.Split('|');
            
            foreach (var levelToDateArrayString in levelToDateString)
            {
                var levelDateTimeArrayString = levelToDateArrayString.Split(':');
                var levelId = LevelIdFromString(levelDateTimeArrayString[0]);
                var dateTime = DateUtils.GetDateTimeFromUnixTimestamp(double.Parse(levelDateTimeArrayString[1]));
                lastLevelModifications.Add(levelId, dateTime);
            }

            return lastLevelModifications;
        }

        /// <summary>
        /// Splits on '_' and always reads part 1 as the world id. With four parts, part 2 must name
        /// a LevelType member, otherwise Enum.Parse throws, and part 3 is the level number. With
        /// any other count, part 2 is the level number and the type is NORMAL. This must match the
        /// text a LevelId produces when interpolated in ConvertLastModificationsByLevelsToString.
        /// </summary>
        private LevelId LevelIdFromString(string parIdStr)
        {
            var arrayStr = parIdStr.Split('_');
            var worldId = int.Parse(arrayStr[1]);
            LevelType levelType;
            int levelId;
            if (arrayStr.Length == 4)
            {
                levelType = (LevelType) Enum.Parse(typeof(LevelType), arrayStr[2]);
                levelId = int.Parse(arrayStr[3]);
            }
            else
            {
                levelType = LevelType.NORMAL;
                levelId = int.Parse(arrayStr[2]);
            }

            return new LevelId(worldId, levelId, levelType);
        }

        /// <summary>
        /// Each map is written locally and handed to the cloud manager as UTF-8 bytes under its
        /// key. An empty map is skipped, so any value already stored under that key stays as it
        /// was. No flush happens here.
        /// </summary>
        public void SaveLastModificationsByLevel()
        {
            var levelDateString = ConvertLastModificationsByLevelsToString(lastModificationsByLevel);
            if (!string.IsNullOrEmpty(levelDateString))
            {
                saveService.SetValue(LAST_MODIFICATIONS_BY_LEVEL, levelDateString);
                cloudSaveManager.SaveLastModificationsByLevel(LAST_MODIFICATIONS_BY_LEVEL, Encoding.UTF8.GetBytes(levelDateString));
            }
                
            var levelInfiniteDateString = ConvertLastModificationsByLevelsToString(lastModificationsByInfiniteLevel);
            if (!string.IsNullOrEmpty(levelInfiniteDateString))
            {
                saveService.SetValue(LAST_MODIFICATIONS_BY_INFINITE_LEVEL, levelInfiniteDateString);
                cloudSaveManager.SaveLastModificationsByLevel(LAST_MODIFICATIONS_BY_INFINITE_LEVEL, Encoding.UTF8.GetBytes(levelInfiniteDateString));
            }
        }

        /// <summary>
        /// Builds "id:timestamp" pairs joined by '|' and then drops the trailing separator; two
        /// entries give "&lt;id1&gt;:100|&lt;id2&gt;:200" from "&lt;id1&gt;:100|&lt;id2&gt;:200|".
        /// An empty map yields an empty string.
        /// </summary>
        private string ConvertLastModificationsByLevelsToString(Dictionary<LevelId, DateTime> parLastModificationsByLevel)
        {
            string modificationString = string.Empty;
            
            foreach (var levelId in parLastModificationsByLevel.Keys)
            {
                var dateTime = parLastModificationsByLevel[levelId];
                var unixTimeStamp = DateUtils.GetUnixTimestampFromDateTime(dateTime);
                modificationString += $"{levelId}" + ":" + unixTimeStamp + "|";
            }

            //Suppress last "|"
            if (modificationString.Length > 0)
            {
                modificationString = modificationString.Substring(0, modificationString.Length - 1);
            }
            
            return modificationString;
        }

        /// <summary>
        /// Inserts or overwrites the level's stamp in the map matching its type, so each level
        /// keeps only its latest time.
        /// </summary>
        private void UpdateLastModificationByLevel(LevelSave parLevelSave, DateTime parDateTime)
        {
            var levelId = parLevelSave.Id;
            if (parLevelSave.LevelType == LevelType.INFINITE)
            {
                if (lastModificationsByInfiniteLevel.ContainsKey(levelId))
                {
                    lastModificationsByInfiniteLevel[levelId] = parDateTime;   
                }
                else
                {
                    lastModificationsByInfiniteLevel.Add(levelId, parDateTime);
                }
            }
            else
            {
                if (lastModificationsByLevel.ContainsKey(levelId))
                {
                    lastModificationsByLevel[levelId] = parDateTime;
                }
                else
                {
                    lastModificationsByLevel.Add(levelId, parDateTime);
                }
            }
        }

        /// <summary>
        /// The key layout is "&lt;save file name&gt;_STARS_COUNT". The coins and distance keys
        /// follow the same pattern, and every per-level read and write in this class goes through
        /// these three helpers.
        /// </summary>
        public static string GetLevelStarsCountKey(LevelId parLevelId)
        {
            return $"{parLevelId.GetSaveFileName()}_STARS_COUNT";
        }
        
        public static string GetLevelCoinsCountKey(LevelId parLevelId)
        {
            return $"{parLevelId.GetSaveFileName()}_COINS_COUNT";
        }
        
        public static string GetInfiniteLongestDistanceKey(LevelId parLevelId)
        {
            return $"{parLevelId.GetSaveFileName()}_LONGEST_DISTANCE";
        }

        /// <summary>
        /// Each option falls back to the given default when its key has never been written.
        /// </summary>
        public Options LoadOptions(float parDefaultSensibility, int parDefaultControlsDirection, 
            float parDefaultMusicVolume, float parDefaultSoundsVolume)
        {
            var sensibility = saveService.GetFloat(SENSIBILITY, parDefaultSensibility);
            var controlsDirection = saveService.GetInt(CONTROLS_DIRECTION, parDefaultControlsDirection);
            var musicVolume = saveService.GetFloat(MUSIC_VOLUME, parDefaultMusicVolume);
            var soundsVolume = saveService.GetFloat(SOUNDS_VOLUME, parDefaultSoundsVolume);
            return new Options(sensibility, controlsDirection, musicVolume, soundsVolume);
        }

        /// <summary>
        /// Missing values fall back to defaults: the first world and level ids, zero gems, and each
        /// life count at LifeService's maximum for its mode.
        /// </summary>
        private Profile LoadProfile()
        {
            //Skin
            var selectedAvatarSkinId = GetSelectedAvatarSkinId();
            
            //If the loaded skin is null, use the default skin
            if (string.IsNullOrEmpty(selectedAvatarSkinId))
            {
                selectedAvatarSkinId = LocatorService.Get<AvatarSkinService>().GetDefaultSkin().Id;
            }
            
            //Gems
            int gemsCount = saveService.GetInt(GEMS_COUNT, 0);
            //Lives
            int currentLifesCount = saveService.GetInt(LIVES_COUNT, LocatorService.Get<LifeService>().GetMaxLifes(false));
            int currentLifesCountInfinite = saveService.GetInt(LIVES_COUNT_INFINITE, LocatorService.Get<LifeService>().GetMaxLifes(true));
            //Lives charge start times
            DateTime lastLifeChargeStartTime;
            // Charge start times are stored as DateTime tick counts in strings. The "0" default
            // gives DateTime.MinValue, and a non-numeric stored string makes long.Parse throw.
            var lastLifeChargeStartTimeString = saveService.GetString(LAST_LIFE_CHARGE_START_TIME, "0");
            long lastLifeChargeStartTimeInt = long.Parse(lastLifeChargeStartTimeString);
            lastLifeChargeStartTime = new DateTime(lastLifeChargeStartTimeInt);
            
            DateTime lastLifeChargeStartTimeInfinite;
            var lastLifeChargeStartTimeInfiniteString = saveService.GetString(LAST_LIFE_CHARGE_START_TIME_INFINITE, "0");
            long lastLifeChargeStartTimeInfiniteInt = long.Parse(lastLifeChargeStartTimeInfiniteString);
            lastLifeChargeStartTimeInfinite = new DateTime(lastLifeChargeStartTimeInfiniteInt);
            //Owned skins
            var ownedSkinIds = new List<string>();
            // Owned skins are stored comma-joined; empty pieces are skipped, so an empty stored
            // string yields an empty list.
            foreach(var skinIdStr in saveService.GetString(OWNED_SKIN_IDS, string.Empty).Split(','))
                if (skinIdStr != string.Empty)
                    ownedSkinIds.Add(skinIdStr);

            // Sums coins across levelsSaves, so levels with 3 and 5 coins give 8; infinite levels
            // add 0.
            var collectedCoinsCount = 0;
            foreach (var levelSave in levelsSaves)
            {
                collectedCoinsCount += levelSave.Value.CoinsCount;
            }
            
            int totalCollectedCoinsCount;

            // The first load without a stored total seeds it from that sum and flushes it; later
            // loads use the stored value, which SaveProfileLocally keeps in step with the profile.
            if (!saveService.HasKey(TOTAL_COLLECTED_COINS_COUNT))
            {
                totalCollectedCoinsCount = collectedCoinsCount;
                saveService.SetValue(TOTAL_COLLECTED_COINS_COUNT, totalCollectedCoinsCount);
                saveService.Save();
            }
            else
            {
                totalCollectedCoinsCount = GetTotalCollectedCoinsCount();
            }

            return new Profile(selectedAvatarSkinId, GetCurrentWorldId(), GetCurrentLevelId(), totalCollectedCoinsCount, gemsCount,
                currentLifesCount, currentLifesCountInfinite, lastLifeChargeStartTime, lastLifeChargeStartTimeInfinite, ownedSkinIds);
        }

        private string GetSelectedAvatarSkinId()
        {
            return saveService.GetString(SELECTED_AVATAR_SKIN_ID, string.Empty);
        }

        private int GetCurrentWorldId()
        {
            return saveService.GetInt(CURRENT_WORLD_ID, World.FIRST_ID);
        }
    
        private int GetCurrentLevelId()
        {
            return saveService.GetInt(CURRENT_WORLD_LEVEL_ID, LevelDescriptor.FIRST_ID);
        }

        private int GetTotalCollectedCoinsCount()
        {
            return saveService.GetInt(TOTAL_COLLECTED_COINS_COUNT, 0);
        }

        /// <summary>
        /// Writes only the values that differ from storage, and |= makes every setter run. Returns
        /// true and flushes when any value changed. Charge times are stored as tick strings,
        /// matching how LoadProfile parses them.
        /// </summary>
        public bool SaveProfileLocally(Profile parProfile)
        {
            bool saveNeeded = false;
            saveNeeded |= saveService.SetValueIfDifferent(SELECTED_AVATAR_SKIN_ID, parProfile.SelectedAvatarSkinId);
            saveNeeded |= saveService.SetValueIfDifferent(CURRENT_WORLD_ID, parProfile.CurrentWorldId);
            saveNeeded |= saveService.SetValueIfDifferent(CURRENT_WORLD_LEVEL_ID, parProfile.CurrentWorldLevelId);
            saveNeeded |= saveService.SetValueIfDifferent(TOTAL_COLLECTED_COINS_COUNT, parProfile.CoinsCount);
            saveNeeded |= saveService.SetValueIfDifferent(GEMS_COUNT, parProfile.GemsCount);
            saveNeeded |= saveService.SetValueIfDifferent(LIVES_COUNT, parProfile.GetCurrentLifesCount(false));
            saveNeeded |= saveService.SetValueIfDifferent(LIVES_COUNT_INFINITE, parProfile.GetCurrentLifesCount(true));
            saveNeeded |= saveService.SetValueIfDifferent(LAST_LIFE_CHARGE_START_TIME, parProfile.GetLastLifeChargeStartTime(false).Ticks.ToString());
            saveNeeded |= saveService.SetValueIfDifferent(LAST_LIFE_CHARGE_START_TIME_INFINITE, parProfile.GetLastLifeChargeStartTime(true).Ticks.ToString());
            saveNeeded |= saveService.SetValueIfDifferent(OWNED_SKIN_IDS, string.Join(",", parProfile.OwnedSkinIds.ToArray()));

            if (saveNeeded)
            {
                saveService.Save();
            }

            return saveNeeded;
        }

        /// <summary>
        /// For non-infinite levels stars and coins are handled independently. Saving 2 stars and 10
        /// coins over stored 3 and 7 keeps 3 stars, raises coins to 10 and returns true.
        /// </summary>
        public bool SaveLevelLocally(LevelSave parLevelSave)
        {
            bool changesHaveBeenMade = false;
            if (parLevelSave.LevelType == LevelType.INFINITE)
            {
                // The stored best distance only ever grows.
                changesHaveBeenMade = saveService.SetValueIfGreater(GetInfiniteLongestDistanceKey(parLevelSave.Id), parLevelSave.TraveledDistance);
            }
            else
            {
                changesHaveBeenMade |= saveService.SetValueIfGreater(GetLevelStarsCountKey(parLevelSave.Id), parLevelSave.StarsCount);
                changesHaveBeenMade |= saveService.SetValueIfGreater(GetLevelCoinsCountKey(parLevelSave.Id), parLevelSave.CoinsCount);
            }
            // The in-memory entry is read back from the stored bests, so it holds the best too.
            levelsSaves[parLevelSave.Id] = LoadLevelLocally(parLevelSave.Id);

            if (changesHaveBeenMade)
            {
                saveService.Save();   
            }
            return changesHaveBeenMade;
        }

        /// <summary>
        /// These properties return the live collections, so callers that modify them change this
        /// manager's state.
        /// </summary>
        public Dictionary<LevelId, LevelSave> LevelsSaves => levelsSaves;
        public Dictionary<LevelId, DateTime> LastModificationsByLevel => lastModificationsByLevel;
        public Dictionary<LevelId, DateTime> LastModificationsByInfiniteLevel => lastModificationsByInfiniteLevel;
        public Profile Profile => profile;
    }
}

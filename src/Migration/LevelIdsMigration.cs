/*
 * Moves each level's saved data from old keys built on a running level index to keys derived from
 * the level's LevelId, then rebuilds the profile's coin total and current position from the moved
 * data. Migrate walks the worlds from LevelPicker in order and renames keys for regular levels
 * first, then challenge levels, then the first world's infinite record. It reloads the level saves
 * from SaveManager before reading them back, so the totals see the new keys, and it saves the
 * profile and pending changes only at the end.
 */
using System.Collections.Generic;
using Tordalor.Levels;
using Tordalor.Save;
using Tordalor.Versioning;
using UnityEngine;

namespace Tordalor.Migration
{
    public class LevelIdsMigration
    {
        private readonly SaveManager saveManager;
        private readonly LevelPicker levelPicker;
        public LevelIdsMigration(SaveManager parSaveManager, LevelPicker parLevelPicker)
        {
            saveManager = parSaveManager;
            levelPicker = parLevelPicker;
        }

        public void Migrate()
        {
            int currentLevelIndex = 0;

            List<World> worlds = levelPicker.GetWorlds();

            foreach (World world in worlds) {
                foreach (var level in world.Levels) {
                    // The counter runs across all worlds and starts at 1, while the old key uses
                    // counter - 1: the first level maps from LEVEL_0. Counts 10, 20, ... are
                    // skipped here, and their old indexes 9, 19, ... are renamed by the challenge
                    // loop below (world 1 takes index 1 * 10 - 1 = 9).
                    ++ currentLevelIndex;

                    if (currentLevelIndex % 10 == 0) {
                        continue;
                    }

                    RenameLevelKey(currentLevelIndex - 1, level.Id);
                }
            }

            for (int worldIndex = 1; worldIndex <= 10; ++ worldIndex) {
                LevelId challengeLevelId = new LevelId(worldIndex, LevelDescriptor.FIRST_ID, LevelType.CHALLENGE);
                RenameLevelKey((worldIndex * 10) - 1, challengeLevelId);
            }

            // The old infinite record used the index-0 prefix, giving
            // INFINITE_LEVEL_0_LONGEST_DISTANCE, and it moves to the key of the first world's
            // infinite level.
            saveManager.RenameIntKey("INFINITE_" + GetPrefix(0) + "_LONGEST_DISTANCE",
                SaveManager.GetInfiniteLongestDistanceKey(worlds[0].InfiniteLevel.Id));

            // Reloading here makes LevelsSaves reflect the renamed keys before the coin totals are
            // read.
            saveManager.LoadAllLevels();

            int coinsCount = 0;
            int currentWorldId = World.FIRST_ID;
            int currentLevelId = LevelDescriptor.FIRST_ID;

            foreach (World world in worlds) {
                foreach (var level in world.Levels) {
                    var progression = saveManager.LevelsSaves[level.Id].CoinsCount;

                    // The saved count is capped at the level's coin count; a save holding 12 for a
                    // level with 10 coins adds 10.
                    coinsCount += System.Math.Min(progression, level.CoinsCount);

                    // The current position ends on the last level, in world order, that has any
                    // coins; with none it stays at the first world and first level.
                    if (progression > 0) {
                        currentWorldId = level.Id.WorldId;
                        currentLevelId = level.Id.WorldLevelId;
                    }
                }

                // Challenge coins add to the total but never move the current position.
                if (world.ChallengeLevel != null) {
                    coinsCount += System.Math.Min(saveManager.LevelsSaves[world.ChallengeLevel.Id].CoinsCount, 
                        world.ChallengeLevel.CoinsCount);
                }
            }

            Profile newProfile = saveManager.Profile;

            newProfile.CoinsCount = coinsCount;
            newProfile.CurrentWorldId = currentWorldId;
            newProfile.CurrentWorldLevelId = currentLevelId;

            saveManager.SaveProfile(newProfile);
            saveManager.SaveChanges();
        }

        /// <summary>
        /// Coins and stars move to their LevelId keys, while the old perfect flag is deleted and
        /// gets no new key.
        /// </summary>
        private void RenameLevelKey(int parOldLevelIndex, LevelId parNewLevelId)
        {
            saveManager.RenameIntKey(GetCoinsCountOldKey(parOldLevelIndex), SaveManager.GetLevelCoinsCountKey(parNewLevelId));
            saveManager.RenameIntKey(GetStarsCountOldKey(parOldLevelIndex), SaveManager.GetLevelStarsCountKey(parNewLevelId));
            saveManager.DeleteKey(GetIsPerfectOldKey(parOldLevelIndex));
        }

        private string GetCoinsCountOldKey(int parLevelIndex)
        {
            return GetPrefix(parLevelIndex) + "_COINS_COUNT";
        }

        private string GetIsPerfectOldKey(int parLevelIndex)
        {
            return GetPrefix(parLevelIndex) + "_IS_PERFECT";
        }

        private string GetStarsCountOldKey(int parLevelIndex)
        {
            return GetPrefix(parLevelIndex) + "_STARS_COUNT";
        }

        /// <summary>
        /// Builds the old prefix from the index; index 9 gives LEVEL_9.
        /// </summary>
        private string GetPrefix(int parLevelIndex)
        {
            return "LEVEL_" + parLevelIndex;
        }
    }
}

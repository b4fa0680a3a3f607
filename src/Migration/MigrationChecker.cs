/*
 * On startup, compares the stored last app version with each migration threshold in
 * ApplicationVersion and runs LevelIdsMigration, then LevelRewardsMigration, for saves older than
 * that threshold. CurrentLevelChecker then runs on every start, and the current build version is
 * stored afterwards. The rewards migration runs second, so it sees the keys the ids migration
 * renamed.
 */
using System;
using Tordalor.Levels;
using Tordalor.Save;
using Tordalor.Versioning;
using UnityEngine;

namespace Tordalor.Migration
{
    public class MigrationChecker
    {
        public MigrationChecker(SaveManager parSaveManager, LevelPicker parLevelPicker)
        {
            saveManager = parSaveManager;
            levelPicker = parLevelPicker;
        }

        public void Check()
        {
            string appVersion = ApplicationVersion.buildVersionNumber;

            string lastAppVersion = saveManager.LoadLastAppVersion();

            Debug.Log("Last app version: " + lastAppVersion + ", current app version: " + appVersion);

            // A new install has no last version and Compare counts it as newer, so nothing migrates.
            if (Compare(lastAppVersion, ApplicationVersion.levelIdsMigrationVersion) < 0) {
                new LevelIdsMigration(saveManager, levelPicker).Migrate();
            }
            if (Compare(lastAppVersion, ApplicationVersion.levelRewardsMigrationVersion) < 0) {
                new LevelRewardsMigration(saveManager).Migrate();
            }

            new CurrentLevelChecker(levelPicker, saveManager).Check();

            // The version is written only when it changed, so an unchanged start does not save it
            // again.
            if (!string.Equals(lastAppVersion, appVersion)) {
                saveManager.SaveLastAppVersion(appVersion);
            }
        }

        /// <summary>
        /// Compares dot-separated parts as integers from left to right and returns -1, 0 or 1.
        /// "1.10" vs "1.9" gives 1, because the parts are compared as numbers. "1.2" vs "1.2.1"
        /// gives -1, because the first version runs out of parts first. An empty first version
        /// always gives 1.
        /// </summary>
        private int Compare(string parAppVersion1, string parAppVersion2)
        {
            if (string.IsNullOrEmpty(parAppVersion1)) {
                return 1;
            }

            string[] parts1 = parAppVersion1.Split('.');
            string[] parts2 = parAppVersion2.Split('.');

            int length = Math.Max(parts1.Length, parts2.Length);
            for (int i = 0; i < length; i++) {
                if (i < parts1.Length) {
                    int value1 = int.Parse(parts1[i]);

                    if (i < parts2.Length) {
                        int value2 = int.Parse(parts2[i]);
                        if (value1 < value2) {
                            return -1;
                        } else if (value1 > value2) {
                            return 1;
                        }
                    } else {
                        return 1;
                    }
                } else {
                    return -1;
                }
            }
            return 0;
        }

        private readonly SaveManager saveManager;
        private readonly LevelPicker levelPicker;
    }
}

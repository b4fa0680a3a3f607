/*
 * Credits gems for challenge levels already completed in worlds 1 to 10 and deletes the
 * longest-distance key of each infinite level with a positive saved distance. Gems are summed over
 * the loop and added to the profile in a single save after the level saves are reloaded.
 */
using Tordalor.Levels;
using Tordalor.Save;
using Tordalor.Services;

namespace Tordalor.Migration
{
    public class LevelRewardsMigration
    {
        private readonly SaveManager saveManager;
        public LevelRewardsMigration(SaveManager parSaveManager)
        {
            saveManager = parSaveManager;
        }

        public void Migrate()
        {
            var gemsToAdd = 0;

            // The quantity is read once, so every completed challenge adds the same amount.
            var victoryGemQuantity = LocatorService.Get<EconomyService>().GetChallengeLevelVictoryGemQuantity();

            for (int i = 1; i <= 10; ++ i) {
                {
                    LevelId challengeLevelId = new LevelId(i, LevelDescriptor.FIRST_ID, LevelType.CHALLENGE);
                    if (saveManager.IsCompleted(challengeLevelId)) {
                        gemsToAdd += victoryGemQuantity;
                    }
                }

                {
                    LevelId infiniteLevelId = new LevelId(i, LevelDescriptor.FIRST_ID, LevelType.INFINITE);
                    // Unlike the challenge check, this looks the save up directly, so it first
                    // checks that the infinite level has an entry at all.
                    if (saveManager.LevelsSaves.ContainsKey(infiniteLevelId)) {
                        LevelSave levelSave = saveManager.LevelsSaves[infiniteLevelId];
                        if (levelSave.TraveledDistance > 0) {
                            string infiniteLongestDistanceKey = SaveManager.GetInfiniteLongestDistanceKey(infiniteLevelId);
                            saveManager.DeleteKey(infiniteLongestDistanceKey);
                        }
                    }
                }
            }

            // Reload after the deletions so LevelsSaves no longer holds the cleared records.
            saveManager.LoadAllLevels();

            // The profile is saved only when gems were earned; three completed challenges at 5
            // gems each add 15.
            if (gemsToAdd > 0) {
                Profile profile = saveManager.Profile;
                profile.AddGems(gemsToAdd);
                saveManager.SaveProfile(profile);
            }
        }
    }
}

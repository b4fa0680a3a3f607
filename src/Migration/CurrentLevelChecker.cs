/*
 * Repairs a saved current level that no longer exists. When the profile's world and level number
 * match no normal level, the current level moves to the first level of the next world, if that
 * world exists, and the profile is saved.
 */
using Tordalor.Levels;
using Tordalor.Save;

using UnityEngine;


namespace Tordalor.Migration
{
    public class CurrentLevelChecker
    {
        private LevelPicker levelPicker;
        private SaveManager saveManager;
        private Profile profile;

        public CurrentLevelChecker(LevelPicker parLevelPicker, SaveManager parSaveManager)
        {
            levelPicker = parLevelPicker;
            saveManager = parSaveManager;
            profile = saveManager.Profile;
        }
        
        public void Check()
        {
            var vCurrentLevel = levelPicker.GetLevelDescriptor(new LevelId(profile.CurrentWorldId, profile.CurrentWorldLevelId, LevelType.NORMAL));

            if (vCurrentLevel == null)
            {
                // Without a next world the profile is left unchanged; world 1, level 12 in a world
                // of 10 levels becomes world 2, level 1.
                World vWorld = levelPicker.GetWorld(profile.CurrentWorldId + 1);

                if (vWorld != null)
                {
                    var vWorldLevelDescriptorId = LevelDescriptor.FIRST_ID;
                    Debug.Log("Change old current level [" + profile.CurrentWorldId + "," + profile.CurrentWorldLevelId + "] to [" + vWorld.Id + "," + vWorldLevelDescriptorId + "]");
                    profile.CurrentWorldId = vWorld.Id;
                    profile.CurrentWorldLevelId = vWorldLevelDescriptorId;
                    saveManager.SaveProfile(profile);
                }
            }
        }
    }
}

/*
 * Loads every world and its levels from Resources and answers lookups over them. Initialise walks
 * Worlds/1, Worlds/2 and so on until a folder lacks a WorldDescriptor. For each world it sorts the
 * level assets by the number in their names, gives them per-world ids and a display number that
 * keeps counting across worlds, and attaches the infinite and challenge levels. A world without
 * levels is kept as a placeholder, which GetNextLevel and GetAllLevels skip through
 * IsLastEmptyWorld. Initialise must run before any lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tordalor.Levels
{
    /// <summary>
    /// Semi-singleton instance containing all the levels and involved in optimizing level usage and rotating between various
    /// levels
    /// </summary>
    public class LevelPicker : MonoBehaviour
    {
        private readonly List<World> worlds = new List<World>();

        public void Initialise()
        {
            int worldId = World.FIRST_ID;
            int levelId = LevelDescriptor.FIRST_ID;
            // Resource folder of the current world; rebuilt after each world as the id advances.
            var vFilePath = "Worlds/" + worldId;
            var vLastEmptyWorld = false;
            
            WorldDescriptor vWorldDescriptor;

            // Stops at the first number without a WorldDescriptor, so a gap in the folder
            // numbering hides every later world.
            while ((vWorldDescriptor = Resources.Load<WorldDescriptor>(vFilePath + "/WorldDescriptor")) != null)
            {
                var vWorld = new World();
                
                vWorld.Id = worldId;
                vWorld.WorldDescriptor = vWorldDescriptor;
                
                var vLevelDescriptors = Resources.LoadAll<LevelDescriptor>(vFilePath + "/Levels");

                // Sorts the levels based on their names which will reflect their displayId
                Array.Sort(vLevelDescriptors,
                    (parDescriptor1, parDescriptor2) =>
                    {
                        // Names are read as Level followed by an integer. Parsing the number puts
                        // Level2 before Level10; a name that is not a number makes int.Parse
                        // throw.
                        var vDescriptor1Name = parDescriptor1.name.Replace("Level", string.Empty);
                        var vDescriptor2Name = parDescriptor2.name.Replace("Level", string.Empty);

                        var vLevelNumber1 = int.Parse(vDescriptor1Name);
                        var vLevelNumber2 = int.Parse(vDescriptor2Name);

                        return vLevelNumber1.CompareTo(vLevelNumber2);
                    });

                // worldLevelId restarts in each world while levelId keeps counting: with 3 levels
                // in world 1, the first level of world 2 gets id (2,1) and DisplayId 4.
                int worldLevelId = LevelDescriptor.FIRST_ID;

                foreach (LevelDescriptor vLevelDescriptor in vLevelDescriptors)
                {
                    vLevelDescriptor.Id = new LevelId(worldId, worldLevelId, LevelType.NORMAL);
                    vLevelDescriptor.DisplayId = levelId;
                    vLevelDescriptor.World = vWorld;

                    worldLevelId++;
                    levelId++;
                }

                // The world only contains the descriptor, a level placeholder is used to indicate the
                // empty world that will be unlocked in the future.
                if (vLevelDescriptors.Length > 0)
                {
                    // Infinite and challenge levels both use world level id 1 but are kept out of
                    // Levels, so lookups by WorldLevelId only find normal levels.
                    LevelDescriptor vInfiniteLevelDescriptor = Resources.Load<LevelDescriptor>(vFilePath + "/LevelInfinite");
                    vInfiniteLevelDescriptor.Id = new LevelId(worldId, LevelDescriptor.FIRST_ID, LevelType.INFINITE);
                    vInfiniteLevelDescriptor.World = vWorld;
                    vWorld.InfiniteLevel = vInfiniteLevelDescriptor;

                    LevelDescriptor vChallengeLevelDescriptor = Resources.Load<LevelDescriptor>(vFilePath + "/LevelChallenge");
                    vChallengeLevelDescriptor.Id = new LevelId(worldId, LevelDescriptor.FIRST_ID, LevelType.CHALLENGE);
                    vChallengeLevelDescriptor.World = vWorld;
                    vWorld.ChallengeLevel = vChallengeLevelDescriptor;
                }
                else
                {
                    vLastEmptyWorld = true;
                }
                
                // Empty worlds are still added with an empty array, so a world's index in the list
                // is its id minus 1.
                vWorld.Levels = vLevelDescriptors;
                worlds.Add(vWorld);
                worldId++;
                vFilePath = "Worlds/" + worldId;
            }
        }

        /// <summary>
        /// Returns the next normal level: the following entry in the same world, otherwise the
        /// first level of the next world unless that world has no levels. Returns null for null
        /// input, for a non-normal level or after the last playable level.
        /// </summary>
        public LevelDescriptor GetNextLevel(LevelDescriptor parLevelDescriptor)
        {
            LevelDescriptor vResult = null;

            if (parLevelDescriptor != null && parLevelDescriptor.LevelType == LevelType.NORMAL)
            {
                LevelDescriptor[] vLevelDescriptors = parLevelDescriptor.World.Levels;
                
                // try to find in world, first of all
                for (int i = 0; i < vLevelDescriptors.Length; i++)
                {
                    LevelDescriptor vLevelDescriptor = vLevelDescriptors[i];
                    // Matches only when a next entry exists, so a world's last level falls through
                    // to the search in the next world.
                    if (vLevelDescriptor.Id.WorldLevelId == parLevelDescriptor.Id.WorldLevelId && i + 1 < vLevelDescriptors.Length)
                    {
                        vResult = vLevelDescriptors[i + 1];
                        break;
                    }
                }

                // try to find in another world if not found
                if (vResult == null)
                {
                    int vWorldIndex = worlds.IndexOf(parLevelDescriptor.World);

                    if (vWorldIndex >= 0 && vWorldIndex + 1 < worlds.Count && !worlds[vWorldIndex + 1].IsLastEmptyWorld())
                    {
                        vResult = worlds[vWorldIndex + 1].Levels[0];
                    }
                }
            }

            return vResult;
        }

        public World GetWorld(int parWorldId)
        {
            foreach (World vWorld in worlds)
            {
                if (vWorld.Id == parWorldId)
                {
                    return vWorld;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Searches only the world's normal levels by WorldLevelId and ignores the type, so an
        /// infinite or challenge id returns the normal level with the same number.
        /// </summary>
        public LevelDescriptor GetLevelDescriptor(LevelId parLevelId)
        {
            LevelDescriptor vLevelDescriptor = null;
            World vWorld = GetWorld(parLevelId.WorldId);

            if (vWorld != null)
            {
                foreach (LevelDescriptor vLevel in vWorld.Levels)
                {
                    if (vLevel.Id.WorldLevelId == parLevelId.WorldLevelId)
                    {
                        vLevelDescriptor = vLevel;
                        break;
                    }
                }
            }

            return vLevelDescriptor;
        }

        /// <summary>
        /// Returns the live list rather than a copy; changing it changes the picker's state.
        /// </summary>
        public List<World> GetWorlds()
        {
            return worlds;
        }

        /// <summary>
        /// Flattens the playable worlds in order: each world's normal levels, then its infinite and
        /// challenge levels.
        /// </summary>
        public List<LevelDescriptor> GetAllLevels()
        {
            List<LevelDescriptor> vLevels = new List<LevelDescriptor>();

            foreach (World vWorld in worlds)
            {
                if (!vWorld.IsLastEmptyWorld())
                {
                    vLevels.AddRange(vWorld.Levels);
                    vLevels.Add(vWorld.InfiniteLevel);
                    vLevels.Add(vWorld.ChallengeLevel);
                }
            }

            return vLevels;
        }

        public World GetLastWorld()
        {
            // Throws before Initialise has added a world, and may return the empty placeholder
            // world.
            return worlds[worlds.Count - 1];
        }

        public int GetWorldsCount()
        {
            return worlds.Count;
        }
    }
}

/*
 * Holds one world's id, its shared descriptor, its infinite and challenge levels and its array of
 * regular levels, all as settable properties. Nothing is checked or copied on set, so callers keep
 * ownership of the array and descriptors and see any later changes made to them. A world whose
 * level array has zero length reports itself as the last, empty one.
 */
using Tordalor.Levels;
using System;

namespace Tordalor
{
    /// <summary>
    /// Object created during gameplay that stores info on the world and its levels and difficulties.
    /// </summary>
    public class World
    {
        /// <summary>
        /// Lowest world id; the default constructor leaves Id at zero, so callers must assign it.
        /// </summary>
        public static readonly int FIRST_ID = 1;

        private int id;
        private WorldDescriptor worldDescriptor;
        private LevelDescriptor infiniteLevel;
        private LevelDescriptor challengeLevel;
        private LevelDescriptor[] levels;

        public World()
        {
        }

        public int Id
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
            }
        }

        public WorldDescriptor WorldDescriptor
        {
            get
            {
                return worldDescriptor;
            }

            set
            {
                worldDescriptor = value;
            }
        }

        public LevelDescriptor InfiniteLevel
        {
            get
            {
                return infiniteLevel;
            }

            set
            {
                infiniteLevel = value;
            }
        }

        public LevelDescriptor ChallengeLevel
        {
            get
            {
                return challengeLevel;
            }

            set
            {
                challengeLevel = value;
            }
        }

        public LevelDescriptor[] Levels
        {
            get
            {
                return levels;
            }

            set
            {
                levels = value;
            }
        }

        /// <summary>
        /// Levels must be assigned first, since reading Length on a null array throws.
        /// </summary>
        public bool IsLastEmptyWorld()
        {
            return Levels.Length == 0;
        }
    }
}

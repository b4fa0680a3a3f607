/*
 * Identifies a level by world number, number within the world and level type, and behaves as a
 * value: equality, hashing and ordering all use these three fields. ToString returns the same key
 * as GetSaveFileName. CompareTo orders by type first, then by world, then by level.
 */
using System;
using System.Text;

namespace Tordalor.Levels
{
    /// <summary>
    /// Identifying object of a Level
    /// </summary>
    public class LevelId: IComparable<LevelId>
    {
        private int worldId;
        private int worldLevelId;
        private LevelType levelType;

        public LevelId(int parWorldId, int parWorldLevelId, LevelType parLevelType)
        {
            worldId = parWorldId;
            worldLevelId = parWorldLevelId;
            levelType = parLevelType;
        }

        public int WorldId => worldId;

        public int WorldLevelId => worldLevelId;

        public LevelType LevelType => levelType;

        /// <summary>
        /// Field-by-field equality; the parameter must be non-null, which the object overload
        /// guarantees.
        /// </summary>
        protected bool Equals(LevelId parOther)
        {
            return worldId == parOther.worldId && worldLevelId == parOther.worldLevelId && levelType == parOther.levelType;
        }

        public override bool Equals(object parOther)
        {
            if (ReferenceEquals(null, parOther))
            {
                return false;
            }

            if (ReferenceEquals(this, parOther))
            {
                return true;
            }

            // Requires an exact type match, so a subclass instance never equals a base instance
            // with the same fields.
            if (parOther.GetType() != GetType())
            {
                return false;
            }
            return Equals((LevelId) parOther);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Mixes the three fields with multiplier 397 in unchecked arithmetic, so overflow
                // wraps instead of throwing; equal ids give equal hashes.
                var hashCode = worldId;
                hashCode = (hashCode * 397) ^ worldLevelId;
                hashCode = (hashCode * 397) ^ (int) levelType;
                return hashCode;
            }
        }

        public override string ToString()
        {
            return GetSaveFileName();
        }

        /// <summary>
        /// Builds LEVEL_{world}_{level} for normal levels and inserts the type name for the others.
        /// World 2, level 5 gives LEVEL_2_5; the infinite level of world 2, numbered 1, gives
        /// LEVEL_2_INFINITE_1.
        /// </summary>
        public string GetSaveFileName()
        {
            var vSb = new StringBuilder("LEVEL_");

            vSb.Append(WorldId);
            vSb.Append("_");

            if (LevelType != LevelType.NORMAL)
            {
                vSb.Append(LevelType.ToString());
                vSb.Append("_");
            }

            vSb.Append(WorldLevelId);
            return vSb.ToString();
        }

        /// <summary>
        /// Uses the enum's numeric values first, so every level of a lower-valued type sorts before
        /// any level of a higher one, whatever the world.
        /// </summary>
        public int CompareTo(LevelId parOther)
        {  
            if (levelType > parOther.LevelType)
            {
                return 1;
            }

            if (levelType < parOther.LevelType)
            {
                return -1;
            }
            
            if (worldId > parOther.WorldId)
            {
                return 1;
            }

            if (worldId < parOther.WorldId)
            {
                return -1;
            }
            
            if (worldLevelId > parOther.WorldLevelId)
            {
                return 1;
            }

            if (worldLevelId < parOther.WorldLevelId)
            {
                return -1;
            }
            
            return 0;
        }
    }
}

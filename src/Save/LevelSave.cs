/*
 * Holds one level's progress (completion, stars, coins and distance travelled) under its LevelId
 * and turns it into UTF-8 JSON for the cloud files. The id is fixed at construction, while the
 * other four values can be changed through their setters.
 */
using Tordalor.Levels;
using Tordalor.Utils;
using Newtonsoft.Json;

namespace Tordalor.Save
{
    public class LevelSave
    {
        private LevelId id;
        private bool isCompleted;
        private int starsCount;
        private int coinsCount;
        private int traveledDistance;

        public LevelSave(LevelId parId, bool parIsCompleted, int parStarsCount, int parCoinsCount, int parTraveledDistance)
        {
            this.id = parId;
            this.isCompleted = parIsCompleted;
            this.starsCount = parStarsCount;
            this.coinsCount = parCoinsCount;
            this.traveledDistance = parTraveledDistance;
        }

        public LevelId Id
        {
            get => this.id;
        }

        /// <summary>
        /// Derived from the id on each read rather than stored separately.
        /// </summary>
        public LevelType LevelType
        {
            get => this.id.LevelType;
        }

        public bool IsCompleted
        {
            get => this.isCompleted;
            set => this.isCompleted = value;
        }

        public int StarsCount
        {
            get => this.starsCount;
            set => this.starsCount = value;
        }

        public int CoinsCount
        {
            get => this.coinsCount;
            set => this.coinsCount = value;
        }

        public int TraveledDistance
        {
            get => this.traveledDistance;
            set => this.traveledDistance = value;
        }

        /// <summary>
        /// UTF-8 JSON keyed by the constructor parameter names (of LevelId's too), which
        /// JsonConvert calls to read it back.
        /// </summary>
        public byte[] GetJsonBytes()
        {
            // An anonymous object supplies the key names; for world 1, level 3 the text starts
            // {"parId":{"parWorldId":1,"parWorldLevelId":3,... Renaming a constructor parameter
            // would stop files that are already saved from mapping back to it.
            var vJson = new
            {
                parId = new { parWorldId = id.WorldId, parWorldLevelId = id.WorldLevelId, parLevelType = id.LevelType },
                parIsCompleted = isCompleted,
                parStarsCount = starsCount,
                parCoinsCount = coinsCount,
                parTraveledDistance = traveledDistance
            };
            return System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(vJson));
        }

        /// <summary>
        /// Debug text only; this is not the saved format.
        /// </summary>
        public override string ToString()
        {
            return string.Format("id = {0} - starsCount = {1} - coinsCount = {2} - traveledDistance = {3}", this.id, this.starsCount, this.coinsCount, this.traveledDistance);
        }
    }
}

/*
 * Holds the tunable settings of one level as a Unity asset: ball speed and acceleration, obstacle
 * and coin counts and spacing, curve radius and segment ranges, obstacle generation strategy,
 * obstacles and power ups. Id, DisplayId and World are not serialized; LevelPicker assigns them at
 * run time when it loads the worlds. LevelType and GetLevelName both derive from Id, so they need
 * it set first.
 */
using System.Collections.Generic;
using Tordalor.Localization;
using Tordalor.Pipes;
using Tordalor.Services;

using UnityEngine;

namespace Tordalor.Levels
{
    /// <summary>
    /// Scriptable object containing a Level.
    /// </summary>
    public class LevelDescriptor : ScriptableObject
    {
        /// <summary>
        /// First value for both display ids and per-world level ids; LevelPicker starts its
        /// counters here.
        /// </summary>
        public static readonly int FIRST_ID = 1;
        /// <summary>
        /// Defaults for InitializeObstacleDescriptors: each obstacle gets a static and a rotating
        /// variant, both with this chance.
        /// </summary>
        private const float DEFAULT_OBSTACLE_CHANCE = 0.5f;
        private const float DEFAULT_OBSTACLE_ROTATION_SPEED = 0.5f;

        [Tooltip("Velocity of the ball when game starts")]
        [SerializeField]
        private float startVelocity = 4.0f;
        [Tooltip("Acceleration of the ball")]
        [SerializeField]
        private float acceleration = 0.05f;

        [Tooltip("Total number of obstacles in the level")]
        [SerializeField]
        private int obstaclesCount = 20;
        [Tooltip("Approximate distance between two obstacles")]
        [SerializeField]
        private float obstaclesDistance = 0.77f;

        [Tooltip("Total number of coins")]
        [SerializeField]
        private int coinsCount = 60;
        [Tooltip("Number of segments between an obstacle and the previous/next coin")]
        [SerializeField]
        private int minCoinSegmentsFromObstacle = 4;

        [Tooltip("Minimum curve a tunnel section can have")]
        [SerializeField]
        private float minCurveRadius = 15.0f;
        [Tooltip("Maximum curve a tunnel section can have")]
        [SerializeField]
        private float maxCurveRadius = 20.0f;
        [Tooltip("Minimum number of segments of a pipe")]
        [SerializeField]
        private int minCurveSegmentCount = 10;
        [Tooltip("Maximum number of segments of a pipe")]
        [SerializeField]
        private int maxCurveSegmentCount = 14;

        [Tooltip("Obstacle generation strategy")]
        [SerializeField]
        private ObstacleGenerationStrategy obstacleGenerationStrategy;

        [Tooltip("Obstacles")]
        [SerializeField]
        private List<ObstacleDescriptor> obstacleDescriptors = new List<ObstacleDescriptor>();

        [Tooltip("Power ups")]
        [SerializeField]
        private List<PowerUpType> powerUpTypes;

        /// <summary>
        /// Runtime-only identity fields, not saved with the asset; they must be set before
        /// LevelType or GetLevelName is used.
        /// </summary>
        private LevelId id;
        private int displayId;
        private World world;

        /// <summary>
        /// Fills the obstacle list with defaults only when it is empty or parForceReset is true,
        /// and otherwise returns it untouched. Each obstacle yields two entries, so 3 obstacles
        /// give 6 descriptors. The returned list is the instance held by the asset, so edits to it
        /// change this descriptor.
        /// </summary>
        public List<ObstacleDescriptor> InitializeObstacleDescriptors(List<PipeObstacle> parObstacles, bool parForceReset = false)
        {
            if (obstacleDescriptors.Count == 0 || parForceReset)
            {
                // Clearing first keeps a forced reset from appending to the old entries.
                obstacleDescriptors.Clear();

                foreach (PipeObstacle vPipeObstacle in parObstacles)
                {
                    // Chance: 0.5, Rotation speed: 0.0
                    obstacleDescriptors.Add(new ObstacleDescriptor(vPipeObstacle, DEFAULT_OBSTACLE_CHANCE, 0.0f));

                    // Chance: 0.5, Rotation speed: 0.5
                    obstacleDescriptors.Add(new ObstacleDescriptor(vPipeObstacle, DEFAULT_OBSTACLE_CHANCE, DEFAULT_OBSTACLE_ROTATION_SPEED));
                }
            }

            return obstacleDescriptors;
        }

        /// <summary>
        /// Picks a localization key from the level type. Infinite and challenge levels each have
        /// one fixed name, and any other type formats LEVEL_X with DisplayId: DisplayId 7 fills the
        /// key's placeholder with 7.
        /// </summary>
        public string GetLevelName()
        {
            var vLocalization = LocatorService.Get<LocalizationService>();

            string vLevelName;

            if (LevelType == LevelType.INFINITE)
            {
                vLevelName = vLocalization.GetLocalizedValue("INFINITE_RACE");
            }
            else if (LevelType == LevelType.CHALLENGE)
            {
                vLevelName = vLocalization.GetLocalizedValue("CHALLENGE_LEVEL");
            }
            else
            {
                vLevelName = vLocalization.GetLocalizedValue("LEVEL_X", DisplayId);
            }

            return vLevelName;
        }

        public bool IsInfiniteRace()
        {
            return LevelType == LevelType.INFINITE;
        }

        public int DisplayId
        {
            get => displayId;
            set => displayId = value;
        }

        public float StartVelocity
        {
            get => startVelocity;
            set => startVelocity = value;
        }

        public float Acceleration
        {
            get => acceleration;
            set => acceleration = value;
        }

        public int ObstaclesCount
        {
            get => obstaclesCount;
            set => obstaclesCount = value;
        }

        public float ObstaclesDistance
        {
            get => obstaclesDistance;
            set => obstaclesDistance = value;
        }

        public float MinCurveRadius
        {
            get => minCurveRadius;
            set => minCurveRadius = value;
        }

        public float MaxCurveRadius
        {
            get => maxCurveRadius;
            set => maxCurveRadius = value;
        }

        public LevelId Id
        {
            get => id;
            set => id = value;
        }

        /// <summary>
        /// Read from id, so reading it before Id is assigned throws a NullReferenceException.
        /// </summary>
        public LevelType LevelType => id.LevelType;

        public World World
        {
            get => world;
            set => world = value;
        }

        public int CoinsCount
        {
            get => coinsCount;
            set => coinsCount = value;
        }

        public int MinCoinSegmentsFromObstacle
        {
            get => minCoinSegmentsFromObstacle;
            set => minCoinSegmentsFromObstacle = value;
        }

        public int MinCurveSegmentCount
        {
            get => minCurveSegmentCount;
            set => minCurveSegmentCount = value;
        }

        public int MaxCurveSegmentCount
        {
            get => maxCurveSegmentCount;
            set => maxCurveSegmentCount = value;
        }

        public ObstacleGenerationStrategy ObstacleGenerationStrategy
        {
            get => obstacleGenerationStrategy;
            set => obstacleGenerationStrategy = value;
        }

        public List<ObstacleDescriptor> ObstacleDescriptors
        {
            get => obstacleDescriptors;
            set => obstacleDescriptors = value;
        }
        public List<PowerUpType> PowerUpTypes
        {
            get => powerUpTypes;
            set => powerUpTypes = value;
        }
    }
}

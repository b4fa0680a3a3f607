/*
 * Exposes per-world settings through read-only properties. Unity serializes these settings from
 * the inspector into a ScriptableObject asset: pipe and UI materials, obstacle properties,
 * obstacle alpha values, and the star thresholds that unlock the infinite and challenge levels.
 * The field initializers only supply defaults for new assets, because values saved in an asset
 * replace them when it loads. The obstacle list getter returns the stored list itself, so changes
 * made through it alter the loaded asset's data in memory.
 */
using Tordalor.Pipes;

using System.Collections.Generic;
using UnityEngine;

namespace Tordalor
{
    /// <summary>
    /// Stores data that is common to all levels inside the world.
    /// </summary>
    public class WorldDescriptor : ScriptableObject
    {
        [Tooltip("The material that is used for the pipes")]
        [SerializeField]
        private Material pipeMaterial;

        [Tooltip("The material that is used for the background in the UI")]
        [SerializeField]
        private Material pipeUiMaterial;

        [Tooltip("Properties of the obstacles")]
        [SerializeField]
        private List<PipeObstacleProperties> pipeObstacleProperties;

        [Tooltip("Alpha value of the obstacles")]
        [SerializeField]
        private float obstacleColorAlpha = 0.65f;

        [Tooltip("Alpha value of the obstacles when an invincibility or shield power-up is active")]
        [SerializeField]
        private float breakableObstacleColorAlpha = 0.5f;

        /// <summary>
        /// Nothing here keeps this below the challenge threshold; only the defaults of 15 and 30
        /// put them in that order.
        /// </summary>
        [Tooltip("Minimum number of stars in this world to unlock infinite level")]
        [SerializeField]
        private int infiniteUnlockMinStars = 15;

        [Tooltip("Minimum number of stars in this world to unlock challenge level")]
        [SerializeField]
        private int challengeUnlockMinStars = 30;

        public Material PipeMaterial
        {
            get { return pipeMaterial; }
        }

        public Material PipeUiMaterial
        {
            get { return pipeUiMaterial; }
        }

        public List<PipeObstacleProperties> PipeObstacleProperties
        {
            get { return pipeObstacleProperties; }
        }

        public float ObstacleColorAlpha
        {
            get { return obstacleColorAlpha; }
        }

        public float BreakableObstacleColorAlpha
        {
            get { return breakableObstacleColorAlpha; }
        }

        public int InfiniteUnlockMinStars
        {
            get { return infiniteUnlockMinStars; }
        }

        public int ChallengeUnlockMinStars
        {
            get { return challengeUnlockMinStars; }
        }
    }
}

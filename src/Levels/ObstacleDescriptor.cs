using System;
using Tordalor.Pipes;

using UnityEngine;

namespace Tordalor.Levels
{
    /// <summary>
    /// Data object including an obstacle itself, its chance to appear and its rotation speed.
    /// </summary>
    [Serializable]
    public class ObstacleDescriptor
    {
        [Tooltip("Obstacle prefab")]
        [SerializeField]
        private PipeObstacle obstacle;
        /// <summary>
        /// Chances are relative weights. For example, weights 0.5 and 0.25 give about two picks of
        /// the first for every pick of the second.
        /// </summary>
        [Tooltip("Chance for this obstacle to appear (this is not a real percentage, all chances are summed up together and compared with each other)")]
        [SerializeField]
        [Range(0, 1)]
        private float chance;
        [Tooltip("Rotation speed of the obstacle (0 means it does not rotate. the rotation will automatically be reversed 1 time out of 2)")]
        [SerializeField]
        [Range(0, 2)]
        private float rotationSpeed;

        public ObstacleDescriptor(PipeObstacle parObstacle, float parChance, float parRotationSpeed)
        {
            this.obstacle = parObstacle;
            this.chance = parChance;
            this.rotationSpeed = parRotationSpeed;
        }

        /// <summary>
        /// Copy constructor: it shares the same prefab reference but has its own chance and speed
        /// values.
        /// </summary>
        public ObstacleDescriptor(ObstacleDescriptor parObstacleDescriptor) : this(parObstacleDescriptor.obstacle, parObstacleDescriptor.chance, parObstacleDescriptor.rotationSpeed)
        {
         
        }

        /// <summary>
        /// Prefab of this particular obstacle (read-only). To change the obstacle prefab, create a new
        /// obstacle descriptor.
        /// </summary>
        public PipeObstacle Obstacle => obstacle;

        public float Chance
        {
            get => chance;
            set => chance = value;
        }

        public float RotationSpeed
        {
            get => rotationSpeed;
            set => rotationSpeed = value;
        }
    }
}

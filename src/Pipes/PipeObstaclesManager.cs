/*
 * Fills the object pool with ready obstacles for a world before any pipe uses them. For each
 * obstacle type in the world descriptor, it discards old pooled copies, makes tinted material
 * copies and builds one obstacle with its own doughnut per pipe, all sharing a single breakable
 * material.
 */
using UnityEngine;
using Tordalor.Services;

namespace Tordalor.Pipes
{
    public class PipeObstaclesManager : MonoBehaviour
    {
        [SerializeField]
        private Material obstacleMaterial;
        [SerializeField]
        private Material obstacleDoughnutMaterial;
        [SerializeField]
        private Material obstacleBreakableMaterial;

        [SerializeField]
        private ObstacleDoughnut obstacleDoughnutPrefab;

        /// <summary>
        /// Produces parPipesCount obstacles per configured type, each with its own doughnut, so 8
        /// pipes and 3 types give 24 obstacles and 24 doughnuts.
        /// </summary>
        public void GenerateAndPoolObstacles(int parPipesCount, WorldDescriptor parWorldDescriptor)
        {
            var poolingService = LocatorService.Get<ObjectPoolingService>();

            //Create the breakable material used by all obstacles and doughnuts
            Material breakableObstacleMaterial = Instantiate(obstacleBreakableMaterial);
            // Tinted white with the world's breakable alpha, this one copy is shared by every
            // obstacle and doughnut built below.
            breakableObstacleMaterial.color = new Color(1.0f, 1.0f, 1.0f, parWorldDescriptor.BreakableObstacleColorAlpha);

            foreach(var currentPipeObstacleConfig in parWorldDescriptor.PipeObstacleProperties)
            {
                PipeObstacle currentPipeObstacle = currentPipeObstacleConfig.Obstacle;
                Color obstacleColor = currentPipeObstacleConfig.Color;

                //Clear its pooled instances
                poolingService.ClearInstances<PipeObstacle>(currentPipeObstacle);

                //Create all its materials
                Material obstacleMat = Instantiate(obstacleMaterial);
                // The obstacle uses the world's alpha while the doughnut copy below is opaque;
                // both are copies, so the source materials stay unchanged, and each copy is shared
                // by all instances of this type.
                obstacleMat.color = new Color(obstacleColor.r, obstacleColor.g, obstacleColor.b, parWorldDescriptor.ObstacleColorAlpha);

                Material obstacleDoughnutMat = Instantiate(obstacleDoughnutMaterial);
                obstacleDoughnutMat.color = new Color(obstacleColor.r, obstacleColor.g, obstacleColor.b, 1.0f);

                for(int i = 0; i < parPipesCount; i++)
                {
                    var obstacleDoughnut = Instantiate(obstacleDoughnutPrefab);
                    obstacleDoughnut.SetMaterials(obstacleDoughnutMat, breakableObstacleMaterial);

                    PipeObstacle pipeObstacle = Instantiate(currentPipeObstacle);
                    pipeObstacle.SetMaterials(obstacleMat, breakableObstacleMaterial);
                    pipeObstacle.SetDoughnut(obstacleDoughnut);

                    // Clones are registered with the source prefab as the key, so lookups by that
                    // prefab return these instances.
                    poolingService.ProvideInstance<PipeObstacle>(currentPipeObstacle, pipeObstacle);
                }
            }
        }
    }
}

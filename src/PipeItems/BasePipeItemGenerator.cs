/*
 * Base for placing items along a pipe's curve segments. Subclasses supply the starting angle
 * around the tube and the angle change per segment. GenerateItems picks distinct segments in
 * shuffled order and fills each with a pooled instance of the first item type that still has
 * quantity left. Each item is parented under the current pipe and registered with it.
 */
using System.Collections.Generic;
using Tordalor.Pipes;
using Tordalor.Services;
using Tordalor.Utils;
using UnityEngine;
using UnityEngine.Assertions;

namespace Tordalor.PipeItems
{
    public abstract class BasePipeItemGenerator : PipeItemGenerator
    {
        protected BasePipeItemGenerator(Dictionary<PipeItemType, PipeItem> parPrefabs, int parMinCoinSegmentsFromObstacle)
        {
            prefabs = parPrefabs;
            minCoinSegmentsFromObstacle = parMinCoinSegmentsFromObstacle;
        }

        /// <summary>
        /// Virtual so subclasses can drop the gap; by default it returns the constructor value.
        /// </summary>
        public virtual int GetMinimumSegmentsFromObstacle()
        {
            return minCoinSegmentsFromObstacle;
        }

        protected abstract float GetInitialAngle(Pipe parCurrentPipe, Pipe parNextPipe);

        protected abstract float GetAngleStep(Pipe parCurrentPipe, Pipe parNextPipe);

        public void GenerateItems(Dictionary<PipeItemType, int> parItemQuantities, Pipe parCurrentPipe, Pipe parNextPipe)
        {
            // The starting angle is offset by the obstacle's rotation, so items line up with where
            // the obstacle currently sits.
            float passageAngle = parCurrentPipe.ObstacleRotationAngle + GetInitialAngle(parCurrentPipe, parNextPipe);

            float angleStep = GetAngleStep(parCurrentPipe, parNextPipe);

            int minimumSegmentsFromObstacle = GetMinimumSegmentsFromObstacle();

            int itemCount = 0;
            foreach (int count in parItemQuantities.Values) {
                itemCount += count;
            }

            List<int> orderedSegments = new List<int>();

            // Segments run from the minimum gap up to whichever is smaller: the far gap or just
            // enough segments for every item. With 20 curve segments, a gap of 3 and 5 items,
            // segments 3 to 7 are used; with 30 items, only 3 to 16.
            for (int i = minimumSegmentsFromObstacle, iTo = System.Math.Min(parCurrentPipe.CurveSegmentCount - minimumSegmentsFromObstacle, itemCount + minimumSegmentsFromObstacle); i < iTo; i++) {
                orderedSegments.Add(i);
            }

            orderedSegments.ShuffleList();

            int generatedCount = 0;

            Dictionary<PipeItemType, int> remainingQuantities = new Dictionary<PipeItemType, int>(parItemQuantities);

            // Each segment takes at most one item, and the break ends the enumeration right after
            // the dictionary is changed.
            foreach (int segment in orderedSegments) {
                foreach (var pair in remainingQuantities) {
                    if (pair.Value > 0) {
                        PipeItemType key = pair.Key;

                        PipeItem pipeItem = 
                            LocatorService.Get<ObjectPoolingService>().GetPooledInstance(prefabs[key], parCurrentPipe.transform, true);

                        pipeItem.Initialize(parCurrentPipe, parNextPipe, segment, passageAngle, angleStep);
                        parCurrentPipe.AddPipeItem(pipeItem);
                        remainingQuantities[key] = remainingQuantities[key] - 1;
                        generatedCount++;
                        break;
                    }
                }
            }

            // When there are fewer segments than items, as in the 30-item case, the rest are never
            // placed and this is logged.
            if (generatedCount != itemCount) {
                Debug.LogError(string.Format("Generated {0} items when we requested {1}.", generatedCount, itemCount));
            }
        }

        private Dictionary<PipeItemType, PipeItem> prefabs;
        private int minCoinSegmentsFromObstacle;
    }
}

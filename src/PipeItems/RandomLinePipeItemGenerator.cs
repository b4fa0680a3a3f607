/*
 * Places all items at one angle around the tube, chosen at random at the center of one of the
 * pipe's ring segments, with zero step, so items form a straight line along the curve.
 */
using System.Collections.Generic;
using Tordalor.Pipes;
using UnityEngine;

namespace Tordalor.PipeItems
{
    public class RandomLinePipeItemGenerator : BasePipeItemGenerator
    {
        public RandomLinePipeItemGenerator(Dictionary<PipeItemType, PipeItem> parPrefabs, int parMinCoinSegmentsFromObstacle) : base(parPrefabs, parMinCoinSegmentsFromObstacle)
        {
        }

        protected override float GetInitialAngle(Pipe parCurrentPipe, Pipe parNextPipe)
        {
            // The integer Random.Range excludes its upper bound, and adding 0.5 centers the angle
            // in the segment: with 8 segments, a pick of 2 gives 2.5 * 45 = 112.5.
            return (Random.Range(0, parCurrentPipe.PipeSegmentCount) + 0.5f) 
                   * 360f / parCurrentPipe.PipeSegmentCount;
        }

        protected override float GetAngleStep(Pipe parCurrentPipe, Pipe parNextPipe)
        {
            return 0;
        }
    }
}

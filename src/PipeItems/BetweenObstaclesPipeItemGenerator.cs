/*
 * Places items on a path that starts at the current pipe's passage angle and turns toward the next
 * pipe's passage, one step per curve segment starting from segment 0.
 */
using System.Collections.Generic;
using Tordalor.Pipes;
using Tordalor.Utils;

namespace Tordalor.PipeItems
{
    public class BetweenObstaclesPipeItemGenerator : BasePipeItemGenerator
    {
        public BetweenObstaclesPipeItemGenerator(Dictionary<PipeItemType, PipeItem> parPrefabs, int parMinCoinSegmentsFromObstacle) : base(parPrefabs, parMinCoinSegmentsFromObstacle)
        {
        }

        protected override float GetInitialAngle(Pipe parCurrentPipe, Pipe parNextPipe)
        {
            return parCurrentPipe.GetPassageAngle();
        }

        /// <summary>
        /// The difference between the normalized passage angles (the next one including its
        /// relative rotation) is replaced by its wrap-around when that is shorter, then spread over
        /// the curve segments. For current 350 and next 10, the difference -340 becomes 20, and 20
        /// segments give 1 degree each. With no next pipe, the difference is the passage angle
        /// itself.
        /// </summary>
        protected override float GetAngleStep(Pipe parCurrentPipe, Pipe parNextPipe)
        {
            float passageAngle = parCurrentPipe.GetPassageAngle();

            float angleDifference = passageAngle;

            if (parNextPipe != null) {
                angleDifference = MathUtils.GetAngleBetween0And360(parNextPipe.ObstacleRotationAngle 
                                  + parNextPipe.GetPassageAngle() + parNextPipe.RelativeRotation)
                                  - MathUtils.GetAngleBetween0And360(parCurrentPipe.ObstacleRotationAngle + passageAngle);
            }

            float otherSideAngle = angleDifference > 0f ? angleDifference - 360f : angleDifference + 360f;

            float angle;
            if (System.Math.Abs(angleDifference) < System.Math.Abs(otherSideAngle)) {
                angle = angleDifference;
            } else {
                angle = otherSideAngle;
            }

            return angle / parCurrentPipe.CurveSegmentCount;

        }

        /// <summary>
        /// No gap is kept, so the line begins at segment 0.
        /// </summary>
        public override int GetMinimumSegmentsFromObstacle()
        {
            return 0;
        }
    }
}

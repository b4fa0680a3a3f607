using System.Collections.Generic;
using UnityEngine;

namespace Tordalor
{
    /// <summary>
    /// Sphere against sphere tests, the ball's one swept along its movement of the frame.
    /// </summary>
    public static class TordalorPhysicsEngine
    {
        /// <summary>
        /// The collider sits at the origin and the ball at parPlayerPosition, having moved by
        /// parInterpolationStep since the last test: it collides when the ball came within the sum of
        /// the radii anywhere on that way, so a fast ball cannot jump over a small collider.
        /// </summary>
        public static bool DoesCollide(Vector3 parPlayerPosition, float parPlayerRadius, Vector3 parInterpolationStep, float parRadius)
        {
            Vector3 vStart = parPlayerPosition - parInterpolationStep;
            float vStepSqrLength = parInterpolationStep.sqrMagnitude;
            // Fraction of the way at which the ball is closest to the collider.
            float vClosest = vStepSqrLength > 0f ? Mathf.Clamp01(-Vector3.Dot(vStart, parInterpolationStep) / vStepSqrLength) : 0f;
            Vector3 vClosestPosition = vStart + parInterpolationStep * vClosest;
            float vRadiiSum = parPlayerRadius + parRadius;
            return vClosestPosition.sqrMagnitude <= vRadiiSum * vRadiiSum;
        }

        /// <summary>
        /// Every other active sphere collider overlapping parCollider now.
        /// </summary>
        public static List<TordalorSphereCollider> GetCollisionsWith(TordalorSphereCollider parCollider)
        {
            List<TordalorSphereCollider> vCollisions = new List<TordalorSphereCollider>();
            foreach (TordalorSphereCollider vOther in Object.FindObjectsOfType<TordalorSphereCollider>())
            {
                if (vOther != parCollider && DoesCollide(vOther.Center - parCollider.Center, vOther.Radius, Vector3.zero, parCollider.Radius))
                {
                    vCollisions.Add(vOther);
                }
            }
            return vCollisions;
        }
    }
}

using System.Collections.Generic;
using Tordalor.Tordalor.Avatars;
using UnityEngine;

namespace Tordalor
{
    /// <summary>
    /// An object that the ball can hit: after InitColliderEntity, each LateUpdate tests its sphere
    /// colliders against the ball's (the AvatarCollider under gameWorld.player) until one test
    /// hits; ResetColliders or a new InitColliderEntity makes it testable again.
    /// </summary>
    public abstract class TordalorAbstractColliderEntity : MonoBehaviour
    {
        // A relative move longer than this in one frame is a jump of the tunnel (pipes realigned), not
        // a movement to sweep.
        private const float MAX_INTERPOLATION_STEP = 2f;

        protected GameWorld gameWorld;

        private TordalorSphereCollider[] colliders;
        private readonly Dictionary<TordalorSphereCollider, Vector3> lastPlayerPositions = new Dictionary<TordalorSphereCollider, Vector3>();
        private bool hasCollided;

        /// <summary>
        /// Returns whether the ball, at parPlayerPosition relative to a collider of radius parRadius
        /// and moved by parInterpolationStep since the last test, hits it.
        /// </summary>
        protected abstract bool TestCollision(Vector3 parPlayerPosition, float parPlayerRadius, Vector3 parInterpolationStep, float parRadius);

        protected void InitColliderEntity()
        {
            if (gameWorld == null)
            {
                gameWorld = FindObjectOfType<GameWorld>();
            }
            colliders = GetComponentsInChildren<TordalorSphereCollider>(true);
            ResetColliders();
        }

        protected void ResetColliders()
        {
            lastPlayerPositions.Clear();
            hasCollided = false;
        }

        protected virtual void LateUpdate()
        {
            if (colliders == null || hasCollided || gameWorld == null || gameWorld.player == null)
            {
                return;
            }

            AvatarCollider vBall = gameWorld.player.GetComponentInChildren<AvatarCollider>();
            if (vBall == null)
            {
                return;
            }

            foreach (TordalorSphereCollider vCollider in colliders)
            {
                if (vCollider == null || !vCollider.gameObject.activeInHierarchy)
                {
                    continue;
                }

                Vector3 vPlayerPosition = vBall.Center - vCollider.Center;
                Vector3 vLastPlayerPosition;
                Vector3 vStep = Vector3.zero;
                if (lastPlayerPositions.TryGetValue(vCollider, out vLastPlayerPosition)
                    && (vPlayerPosition - vLastPlayerPosition).sqrMagnitude <= MAX_INTERPOLATION_STEP * MAX_INTERPOLATION_STEP)
                {
                    vStep = vPlayerPosition - vLastPlayerPosition;
                }
                lastPlayerPositions[vCollider] = vPlayerPosition;

                if (TestCollision(vPlayerPosition, vBall.Radius, vStep, vCollider.Radius))
                {
                    hasCollided = true;
                    return;
                }
            }
        }
    }
}

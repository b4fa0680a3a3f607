/*
 * Immutable event payload carrying the Transform of a coin magnet collider, set once at
 * construction.
 */
using UnityEngine;

namespace Tordalor.Events.PowerUps
{
    public class CoinMagnetCollideEvent
    {
        public CoinMagnetCollideEvent(Transform parColliderTransform)
        {
            ColliderTransform = parColliderTransform;
        }

        public Transform ColliderTransform { get; }
    }
}

/*
 * Each LateUpdate, asks TordalorPhysicsEngine what the magnet sphere overlaps and raises one
 * CoinMagnetCollideEvent for each collider tagged Coin.
 */
using Tordalor.Events.PowerUps;
using UnityEngine;
using Tordalor.Services;

namespace Tordalor
{
    public class AvatarCoinMagnet : TordalorSphereCollider
    {
        private void LateUpdate()
        {
            foreach (TordalorSphereCollider locSphereCollider in TordalorPhysicsEngine.GetCollisionsWith(this))
            {
                if (locSphereCollider.gameObject.CompareTag("Coin"))
                {
                    LocatorService.Get<Events.EventService>().Raise(new CoinMagnetCollideEvent(locSphereCollider.transform));
                }
            }
        }
    }
}

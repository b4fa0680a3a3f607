/*
 * Marks the avatar's sphere collider and holds a reference to its Player.
 */
using UnityEngine;

namespace Tordalor.Tordalor.Avatars
{
    public class AvatarCollider : TordalorSphereCollider
    {
        [SerializeField]
        private Player player;
    }

}

using UnityEngine;

namespace Tordalor
{
    /// <summary>
    /// A sphere at this object's world position; the radius follows the object's world scale.
    /// </summary>
    public class TordalorSphereCollider : MonoBehaviour
    {
        [SerializeField]
        private float radius = 0.5f;

        public float Radius
        {
            get
            {
                Vector3 vScale = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(vScale.x), Mathf.Max(Mathf.Abs(vScale.y), Mathf.Abs(vScale.z)));
            }
        }

        public Vector3 Center => transform.position;
    }
}

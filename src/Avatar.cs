/*
 * Holds an avatar model's renderer and death animator. It lets callers swap the model's material
 * and start its death animation.
 */
using UnityEngine;

namespace Tordalor
{
    public class Avatar : MonoBehaviour
    {
        private readonly float deathAnimationDuration = 0.7f;

        [SerializeField]
        private MeshRenderer meshRenderer;

        [SerializeField]
        private Animator deathAnimator;

        public void SetMaterial(Material parMaterial)
        {
            if (meshRenderer != null && parMaterial != null)
            {
                meshRenderer.material = parMaterial;
            }
        }

        public float TriggerDeathAnimation()
        {
            deathAnimator.SetTrigger("Death");

            // Returns a fixed 0.7 s duration, not one read from the animator, so callers know how
            // long to wait.
            return deathAnimationDuration;
        }
    }
}

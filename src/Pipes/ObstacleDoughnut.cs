/*
 * Visual part of an obstacle ring. It stores the normal and breakable materials given to
 * SetMaterials and switches the renderer between them. It also shows or hides the freeze effect
 * objects together. SetMaterials needs to run before UpdateBreakableState, which reads the stored
 * materials.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tordalor.Pipes
{
    public class ObstacleDoughnut : MonoBehaviour
    {
        [SerializeField] private MeshRenderer meshRenderer = null;
        [SerializeField] private List<Transform> freezeObjects = null;

        private Material material;
        private Material breakableMaterial;

        public void SetMaterials(Material parMaterial, Material parBreakableMaterial)
        {
            material = parMaterial;
            breakableMaterial = parBreakableMaterial;

            meshRenderer.material = parMaterial;
        }

        public void UpdateFrozenEffect(bool parIsEffectActive)
        {
            foreach (Transform freezeObject in freezeObjects) {
                freezeObject.gameObject.SetActive(parIsEffectActive);
            }
        }

        /// <summary>
        /// Passing false restores the normal material set by SetMaterials.
        /// </summary>
        public void UpdateBreakableState(bool parIsActive)
        {
            meshRenderer.material = parIsActive ? breakableMaterial : material;
        }
    }
}

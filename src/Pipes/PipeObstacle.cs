/*
 * Places an obstacle inside a pipe section together with a separate doughnut object, and handles
 * its placement, material swaps and hit detection. Initialize sets its pose on the pipe's curve
 * and moves the doughnut under the pipe; Reset and ResetDoughnut undo the effects and reattach the
 * doughnut before pooling. Collision checks run only while the pipe allows them, and each hit
 * raises an event through the service locator.
 */
using System.Collections.Generic;
using UnityEngine;
using Tordalor.Events;
using Tordalor.Services;

namespace Tordalor.Pipes
{
    /// <summary>
    /// Serializable pairing of an obstacle prefab and the tint that PipeObstaclesManager applies to
    /// its materials.
    /// </summary>
    [System.Serializable]
    public class PipeObstacleProperties
    {
        [SerializeField]
        private PipeObstacle obstacle;

        [SerializeField]
        private Color color;

        public PipeObstacle Obstacle{ get { return obstacle; }}
        public Color Color { get { return color; }}
    }

    public class PipeObstacle : TordalorAbstractColliderEntity
    {
        [SerializeField]
        private List<float> passageAngles;

        [SerializeField]
        private List<MeshRenderer> meshRenderers;

        private ObstacleDoughnut doughnut;

        /// <summary>
        /// -1 means no passage has been chosen yet.
        /// </summary>
        private int chosenPassageIndex = -1;

        private Material material;
        private Material breakableMaterial;
        private Pipe pipe;

        /// <summary>
        /// The obstacle is parented to the pipe, turned about Z by the curve angle and placed at
        /// rotation * (0, CurveRadius), the centre line at that angle; it is then turned about its
        /// local X, the tube's tangent, by the ring rotation.
        /// </summary>
        public void Initialize(Pipe parPipe, float parCurveRotation, float parRingRotation)
        {
            pipe = parPipe;

            //Place the component at its initial position
            transform.SetParent(parPipe.transform, false);
            // Turned along the curve first, then about the tube by the ring rotation.
            transform.localRotation = Quaternion.Euler(0f, 0f, - parCurveRotation);
            transform.localPosition = transform.localRotation * new Vector3(0f, parPipe.CurveRadius);
            transform.localRotation *= Quaternion.Euler(parRingRotation, 0.0f, 0.0f);

            // The doughnut is snapped onto the obstacle and then moved under the pipe; because
            // SetParent keeps the world pose, it stays at the obstacle's position but no longer
            // follows the obstacle's spin.
            doughnut.transform.SetParent(transform);
            doughnut.transform.localPosition = Vector3.zero;
            doughnut.transform.SetParent(parPipe.transform);

            UpdateFreezeEffect(false);

            InitColliderEntity();
        }

        public void Reset()
        {
            // Restores the normal material, unfreezes the doughnut, reattaches it and resets the
            // colliders before the obstacle is reused.
            UpdateBreakableState(false);
            UpdateFreezeEffect(false);

            ResetDoughnut();
            ResetColliders();
        }

        protected override void LateUpdate()
        {
            // Base collision work runs only while the owning pipe enables it, so Initialize must
            // have set pipe.
            if(pipe.isPipeCollisionEnabled)
            {
                base.LateUpdate();
            }
        }

        public float GetRandomPassageAngle()
        {
            if(chosenPassageIndex == -1)
            {
                // Integer Random.Range gives an index from 0 to Count-1; once set it is kept, so
                // later calls agree on one passage.
                chosenPassageIndex = Random.Range(0, passageAngles.Count);
            }

            return passageAngles[chosenPassageIndex];
        }

        public void SetMaterials(Material parMaterial, Material parBreakableMaterial)
        {
            // Both materials are kept so that UpdateBreakableState can swap between them; the
            // renderers start on the normal one.
            material = parMaterial;
            breakableMaterial = parBreakableMaterial;

            foreach(MeshRenderer meshRenderer in meshRenderers)
            {
                meshRenderer.material = parMaterial;
            }
        }

        public void SetDoughnut(ObstacleDoughnut parDoughnut)
        {
            doughnut = parDoughnut;
            ResetDoughnut();
        }

        public void ResetDoughnut()
        {
            // Reattaches the doughnut at the obstacle's origin.
            doughnut.transform.SetParent(transform);
            doughnut.transform.localPosition = Vector3.zero;
        }

        public void UpdateBreakableState(bool parIsActive)
        {
            foreach(MeshRenderer meshRenderer in meshRenderers)
            {
                meshRenderer.material = parIsActive ? breakableMaterial : material;
            }

            if(doughnut != null)
            {
                doughnut.UpdateBreakableState(parIsActive);
            }
        }

        public void UpdateFreezeEffect(bool parIsEffectActive)
        {
            if(doughnut != null)
            {
                doughnut.UpdateFrozenEffect(parIsEffectActive);
            }
        }

        protected override bool TestCollision(Vector3 parPlayerPosition, float parPlayerRadius, Vector3 parInterpolationStep, float parRadius)
        {
            // Each detected hit raises a BallHitObstacleEvent before returning true.
            bool collides = TordalorPhysicsEngine.DoesCollide(parPlayerPosition, parPlayerRadius, parInterpolationStep, parRadius);

            if(collides)
            {
                LocatorService.Get<EventService>().Raise(new BallHitObstacleEvent());
            }

            return collides;
        }
    }
}

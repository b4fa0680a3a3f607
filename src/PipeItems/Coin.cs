/*
 * Collectible coin. Before base positioning, Initialize puts the inner shape back at the origin
 * and sets the default material. On collision it deactivates itself and raises a
 * CoinCollectedEvent worth 1 that carries the coin itself, while UpdateMagnet swaps between the
 * default and magnetized materials.
 */
using Tordalor.Events;
using Tordalor.Pipes;
using Tordalor.Services;
using UnityEngine;

namespace Tordalor.PipeItems
{
    public class Coin : PipeItem
    {
        [SerializeField] private MeshRenderer meshRenderer = null;
        [SerializeField] private Transform coinShapeTransform = null;
        [SerializeField] private Material defaultMaterial = null;
        [SerializeField] private Material magnetizedMaterial = null;

        public override void Initialize(Pipe parPipe, Pipe parNextPipe, int parIndex, float parInitialAngle,
            float parAngleStep)
        {
            // Instances can be reused from the object pool, so a shape offset and magnet material
            // left from an earlier use are reset here.
            coinShapeTransform.localPosition = Vector3.zero;

            UpdateMagnet(false);

            base.Initialize(parPipe, parNextPipe, parIndex, parInitialAngle, parAngleStep);
        }

        public override PipeItemType GetPipeElementType()
        {
            return PipeItemType.COIN;
        }

        public void UpdateMagnet(bool parIsActive)
        {
            meshRenderer.material = parIsActive ? magnetizedMaterial : defaultMaterial;
        }

        protected override bool TestCollision(Vector3 parPlayerPosition, float parPlayerRadius,
            Vector3 parInterpolationStep, float parRadius)
        {
            bool doesCollide =
                TordalorPhysicsEngine.DoesCollide(parPlayerPosition, parPlayerRadius,
                    parInterpolationStep, parRadius);

            // Collection deactivates the coin rather than destroying it, and the event is raised
            // only on a hit.
            if (doesCollide) {
                gameObject.SetActive(false);
                LocatorService.Get<EventService>().Raise(new CoinCollectedEvent(1, this));
            }

            return doesCollide;
        }
    }
}

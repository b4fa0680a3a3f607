/*
 * Power-up item. It shows its cube shape again after base initialization. On collision it
 * deactivates itself and raises a PowerUpCollectedEvent carrying the player's current velocity
 * from gameWorld.
 */
using Tordalor.Events;
using Tordalor.Pipes;
using Tordalor.Services;
using UnityEngine;

namespace Tordalor.PipeItems
{
    public class PowerUp : PipeItem
    {
        [SerializeField]
        private Transform cubeShape = null;

        public override void Initialize(Pipe parPipe, Pipe parNextPipe, int parIndex, float parInitialAngle, float parAngleStep)
        {
            base.Initialize(parPipe, parNextPipe, parIndex, parInitialAngle, parAngleStep);

            // The shape is reactivated on each Initialize, so a reused instance shows it again.
            cubeShape.gameObject.SetActive(true);
        }

        public override PipeItemType GetPipeElementType()
        {
            return PipeItemType.POWER_UP;
        }

        protected override bool TestCollision(Vector3 parPlayerPosition, float parPlayerRadius,
            Vector3 parInterpolationStep, float parRadius)
        {
            bool doesCollide = TordalorPhysicsEngine.DoesCollide(parPlayerPosition, parPlayerRadius,
                parInterpolationStep, parRadius);

            if (doesCollide) {
                gameObject.SetActive(false);
                LocatorService.Get<EventService>().Raise(
                    new PowerUpCollectedEvent(gameWorld.player.Velocity));
            }

            return doesCollide;
        }
    }
}

using Tordalor.Events;
using Tordalor.Pipes;
using Tordalor.Services;
using UnityEngine;

namespace Tordalor.Levels
{
    /// <summary>
    /// End of a tunnel: When the player passes this object, the level is over
    /// </summary>
    public class TunnelEnd : TordalorAbstractColliderEntity
    {
        [SerializeField]
        private Transform rotater;
        
        public void Position(Pipe parPipe, float parCurveRotation)
        {
            // Transform.parent MUST BE SET BEFORE ANY OTHER TRANSFORM CHANGE
            transform.SetParent(parPipe.transform, false);
            // The rotation is negated so the finish line sits where the curve of the pipe ends.
            transform.localRotation = Quaternion.Euler(0, 0, -parCurveRotation);
            // Being offset by the curve radius puts the finish line on the pipe's centreline.
            rotater.localPosition = new Vector3(0, parPipe.CurveRadius);
            rotater.localRotation = Quaternion.Euler(0, 0, 0);
            
            // This must come after parenting and positioning, so the collider starts from the
            // final transform.
            InitColliderEntity();
        }
        
        protected override bool TestCollision(Vector3 parPlayerPosition, float parPlayerRadius, Vector3 parInterpolationStep, float parRadius)
        {
            bool vIsCollision = TordalorPhysicsEngine.DoesCollide(parPlayerPosition, parPlayerRadius, parInterpolationStep, parRadius);
            
            if (vIsCollision)
            {
                LocatorService.Get<EventService>().Raise(new GameOverEvent(GameState.StopGameCause.WON));
            }

            return vIsCollision;
        }
    }
}

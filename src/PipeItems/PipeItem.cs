/*
 * Base for items placed on a pipe. Initialize stores the pipe, the next pipe, the segment index
 * and the ring angles, positions the transform, then sets up the collider entity. Reset clears the
 * colliders, and subclasses supply the item type and the collision test.
 */
using Tordalor.Pipes;
using UnityEngine;

namespace Tordalor.PipeItems
{
    public abstract class PipeItem : TordalorAbstractColliderEntity
    {
        [SerializeField] private Transform rotater = null;

        private bool isMovingWithObstacles;

        public abstract PipeItemType GetPipeElementType();

        public virtual void Initialize(Pipe parPipe, Pipe parNextPipe, int parIndex, float parInitialAngle, float parAngleStep)
        {
            pipe = parPipe;
            nextPipe = parNextPipe;
            index = parIndex;
            initialAngle = parInitialAngle;
            angleStep = parAngleStep;
            UpdatePosition();

            InitColliderEntity();
        }

        public void Reset()
        {
            ResetColliders();
        }

        private void Update()
        {
        }

        private bool IsMovingWithObstacles()
        {
            return pipe != null && pipe.ObstacleRotationSpeed > 0f
                                || 
                                   nextPipe != null && nextPipe.ObstacleRotationSpeed > 0f;
        }

        private void UpdatePosition()
        {
            // angle places the item along the curve; ringAngle places it around the tube, moving by
            // angleStep for each segment index.
            float angle = pipe.CurveAngle / pipe.CurveSegmentCount * index;
            float ringAngle = initialAngle + index * angleStep;

            // Parenting without keeping world position makes the rotation relative to the pipe.
            // With CurveAngle 90, 10 segments and index 3, the angle is 27; an initial 45 and a
            // step of 2 give a ringAngle of 51.
            transform.SetParent(pipe.transform, false);
            transform.localRotation = Quaternion.Euler(0f, 0f, -angle);

            // The rotater is pushed out by the curve radius, then turned about X so the item goes
            // around the tube.
            rotater.localPosition = new Vector3(0f, pipe.CurveRadius);
            rotater.localRotation = Quaternion.Euler(ringAngle, 0f, 0f);
        }

        public Pipe Pipe
        {
            get { return pipe; }
        }

        private Pipe pipe;
        private Pipe nextPipe;
        private int index;
        private float angleStep;
        private float initialAngle;
    }
}

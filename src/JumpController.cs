/*
 * Moves the object along its local Y axis in a simple jump. Jump starts an arc from the resting
 * height captured in Awake, Update integrates it each frame, and Ground cancels it at once.
 */
using UnityEngine;

namespace Tordalor
{
    /// <summary>
    /// Logic for jumping during a level.
    /// </summary>
    public class JumpController : MonoBehaviour
    {
        [SerializeField]
        private float jumpInitialSpeed = 1.0f;
        [SerializeField]
        private float acceleration = -9.81f;

        private float speed;
        private float origY;

        private bool isInJump;

        private void Awake()
        {
            // Resting height; a jump ends once y falls below it.
            origY = transform.localPosition.y;
        }
        
        private void Update()
        {
            if (isInJump)
            {
                var vTransformPosition = transform.localPosition;

                if (vTransformPosition.y < origY)
                {
                    speed = 0.0f;
                    vTransformPosition.y = origY;
                    isInJump = false;
                }
                else if (isInJump)
                {
                    // Position moves with the speed before gravity reduces it. With speed 1 at 60
                    // fps, y rises about 0.0167 and speed drops to about 0.836.
                    vTransformPosition.y += speed * Time.deltaTime;
                    speed += (acceleration * Time.deltaTime);
                }
                
                transform.localPosition = vTransformPosition;
            }
        }

        public void Jump()
        {
            if (!isInJump)
            {
                speed = jumpInitialSpeed;
                isInJump = true;
            }   
        }

        public void Ground()
        {
            speed = 0.0f;
            transform.position = new Vector3(0.0f, origY);
            isInJump = false;
        }
    }
}

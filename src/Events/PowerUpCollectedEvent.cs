/*
 * Event for a collected power-up, carrying the player's velocity at that moment.
 */
namespace Tordalor.Events
{
    public class PowerUpCollectedEvent
    {
        public PowerUpCollectedEvent(float parPlayerVelocity)
        {
            PlayerVelocity = parPlayerVelocity;
        }

        public float PlayerVelocity { get; }
    }
}

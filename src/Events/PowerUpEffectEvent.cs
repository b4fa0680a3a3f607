namespace Tordalor.Events
{
    /// <summary>
    /// A power-up started, moved on by one pipe, or stopped.
    /// </summary>
    public class PowerUpEffectEvent
    {
        public enum EventType
        {
            STARTED, PROGRESS, STOPPED
        }

        public PowerUpEffectEvent(EventType parType, PowerUpType parPowerUpType, PowerUpState parPowerUpState)
        {
            Type = parType;
            PowerUpType = parPowerUpType;
            PowerUpState = parPowerUpState;
        }

        public EventType Type { get; }
        public PowerUpType PowerUpType { get; }
        public PowerUpState PowerUpState { get; }
    }
}

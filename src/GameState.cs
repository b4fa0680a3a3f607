using System.Collections.Generic;

namespace Tordalor
{
    /// <summary>
    /// State of the level being played, shared by the game's parts.
    /// </summary>
    public class GameState
    {
        public enum StopGameCause
        {
            NONE, LOST, WON, ABANDON, RETRY
        }

        public bool IsPaused { get; set; }
        public bool IsInGame { get; set; }
        public StopGameCause StopCause { get; set; } = StopGameCause.NONE;
        public Dictionary<PowerUpType, PowerUpState> ActivePowerUps { get; } = new Dictionary<PowerUpType, PowerUpState>();
    }
}

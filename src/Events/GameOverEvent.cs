/*
 * Event for the end of a game, carrying the cause the game stopped for.
 */
namespace Tordalor.Events
{
    public class GameOverEvent
    {
        public GameOverEvent(GameState.StopGameCause parStopCause)
        {
            StopGameCause = parStopCause;
        }

        public GameState.StopGameCause StopGameCause { get; }
    }
}

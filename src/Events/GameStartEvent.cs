/*
 * Event for the start of a game, carrying the descriptor of the level being played.
 */
using Tordalor.Levels;

namespace Tordalor.Events
{
    public class GameStartEvent
    {
        public GameStartEvent(LevelDescriptor parLevelDescriptor)
        {
            LevelDescriptor = parLevelDescriptor;
        }

        public LevelDescriptor LevelDescriptor { get; }
    }
}

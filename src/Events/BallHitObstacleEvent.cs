/*
 * Event with no data; raising it alone signals the ball hit an obstacle.
 */
namespace Tordalor.Events
{
    public class BallHitObstacleEvent
    {
    }
}

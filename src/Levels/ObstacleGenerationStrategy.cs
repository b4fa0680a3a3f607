namespace Tordalor.Levels
{
    public enum ObstacleGenerationStrategy
    {
        RANDOM,
        // The same obstacle never comes twice in a row.
        NO_DUPLICATES
    }
}

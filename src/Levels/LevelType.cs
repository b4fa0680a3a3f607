namespace Tordalor.Levels
{
    /// <summary>
    /// The names are part of the save keys (LevelId.GetSaveFileName), so they must not change.
    /// </summary>
    public enum LevelType
    {
        NORMAL, INFINITE, CHALLENGE
    }
}

namespace Tordalor.UI
{
    /// <summary>
    /// What the start button offers: retrying the level or going to the next.
    /// </summary>
    public enum GameStartButtonState
    {
        RETRY, NEXT
    }
}

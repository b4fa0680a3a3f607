/*
 * Maps each level type to its gameplay rules: challenge levels allow no revive and use no lives,
 * and only infinite and normal levels have a life currency.
 */
namespace Tordalor.Levels
{
    /// <summary>
    /// Extension methods for the types of levels
    /// </summary>
    internal static class LevelTypeExtensions
    {
        public static bool AllowsToRevive(this LevelType parLevelType)
        {
            return parLevelType != LevelType.CHALLENGE;
        }
        
        public static bool IsConsumingLifes(this LevelType parLevelType)
        {
            return parLevelType != LevelType.CHALLENGE;
        }
        
        public static CurrencyType? GetLifeCurrencyType(this LevelType parLevelType)
        {
            switch (parLevelType)
            {
                case LevelType.INFINITE:
                    return CurrencyType.INFINITE_LIFE;
                case LevelType.NORMAL:
                    return CurrencyType.LIFE;
            }

            // Null for any other type, including challenge, meaning no life currency applies.
            return null;
        }
    }
}

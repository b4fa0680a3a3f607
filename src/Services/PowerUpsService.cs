/*
 * Power-up state for a run, set up by Initialize from the game state and level descriptor and
 * advanced by UpdatePowerUps with the current pipe index.
 */
using Tordalor.Levels;

namespace Tordalor.Services
{
    public interface PowerUpsService : Service
    {
        void Initialize(GameState parGameState, LevelDescriptor parLevelDescriptor);
        void UpdatePowerUps(int parCurrentPipeIndex);
        PowerUpType GetRandomPowerUpType(float parPlayerVelocity);
        int GetAffectedPipesCount(PowerUpType parPowerUpType);
        PowerUpState GetPowerUpState(PowerUpType parPowerUpType);
        bool IsPowerUpActive(PowerUpType parPowerUpType);
        /// <summary>
        /// A power-up's span is counted in pipes from a start pipe index, as GetAffectedPipesCount
        /// also returns.
        /// </summary>
        void StartPowerUp(PowerUpType parPowerUpType, int parStartPipeIndex, int parAffectedPipesCount);
        void StopShieldPowerUp();
        void StopAllPowerUps();
        /// <summary>
        /// Tuning values named after the SMALL_BALL, LOW_SPEED, INVINCIBILITY and COIN_MAGNET
        /// power-ups.
        /// </summary>
        float GetSmallBallScaleFactor();
        float GetLowSpeedFactor();
        float GetLowSpeedDecreaseDuration();
        float GetInvincibilityPowerUpSpeedBoost();
        float GetInvincibilitySpeedBoostIncreaseDuration();
        float GetSecondsToMoveCoinMagnetToPlayer();
        float GetSecondsBeforeEffectAnimEnd();
    }
}

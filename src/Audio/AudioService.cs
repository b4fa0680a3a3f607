/*
 * Declares the audio calls the game can make through a service: menu or in-game music with an
 * optional opening cross-fade, one-shot effect sounds, and separate music and effect volumes.
 */
using Tordalor.Services;

namespace Tordalor.Audio
{
    public interface AudioService : Service
    {
        void PlayOutgameMusic(float parInitialCrossFadeLength = 0f);
        void PlayIngameMusic(float parInitialCrossFadeLength = 0f);
        void PlayExplosionSound();
        void PlayCoinCollectSound(bool parIsLast);
        void PlayPowerUpSound(PowerUpType parPowerUpType);
        void PlayObstaclePassedSound();
        void PlayPowerUpEndSound();
        void SetMusicVolume(float parVolume);
        void SetSoundsVolume(float parVolume);
    }
}

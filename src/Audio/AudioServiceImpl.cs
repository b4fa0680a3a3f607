/*
 * Plays music and sound effects through two SoundChannels: one for music and one for effects.
 * Initialize must run before anything plays, because it creates the channel layers and applies the
 * stored volumes. Music keeps itself going: each start schedules a DOTween sequence that starts
 * the next track one crossfade length before the current clip ends. Only one such pending sequence
 * is kept, and it is killed whenever music is started again. Effects take their clips from
 * inspector lists, some picked at random and power-up sounds looked up by type.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Assertions;
using Tordalor.Utils;
using UnityEngine.Audio;

namespace Tordalor.Audio
{
    public class AudioServiceImpl : MonoBehaviour, AudioService
    {
        /// <summary>
        /// A serialized pair, edited as an inspector list, that links a power-up type to the clip
        /// played when that power-up is collected.
        /// </summary>
        [Serializable]
        class PowerUpTypeToSound
        {
            [SerializeField]
            private PowerUpType powerUpType;
            public PowerUpType PowerUpType => powerUpType;

            [SerializeField]
            private AudioClip sound;
            public AudioClip Sound => sound;
        }

        [SerializeField]
        private SoundChannel musicChannel;

        [SerializeField]
        SoundChannel sfxChannel;

        [Header("Musics")]
        [SerializeField]
        private AudioClip outgameMusic;

        [SerializeField]
        private List<AudioClip> ingameMusics;

        [SerializeField]
        private float outgameMusicCrossfadeLength;

        [SerializeField]
        private float ingameMusicCrossfadeLength;

        [Header("Sounds")]
        [SerializeField]
        private AudioClip explosionSound;

        [SerializeField]
        private AudioClip powerUpEndSound;
        
        [SerializeField]
        private List<AudioClip> coinCollectSounds;

        [SerializeField]
        private List<AudioClip> coinCollectBonusSounds;

        [SerializeField]
        private List<PowerUpTypeToSound> powerUpCollectSounds;

        [SerializeField]
        private List<AudioClip> obstaclePassedSounds;

        private Options options;

        /// <summary>
        /// The pending restart of the current music loop, or null; ResetMusicTransitionSequence
        /// kills it so that switching between outgame and ingame music never leaves two loops
        /// scheduled.
        /// </summary>
        private Sequence nextMusicTransitionSequence;


        private void Awake()
        {
        }

        public void Initialize(Options parOptions)
        {
            musicChannel.Initialize();
            sfxChannel.Initialize();

            options = parOptions;

            SetMusicVolume(options.MusicVolume);
            SetSoundsVolume(options.SoundsVolume);
        }

        public void PlayOutgameMusic(float parInitialCrossFadeLength=0f)
        {
            ResetMusicTransitionSequence();
           
            if (parInitialCrossFadeLength > 0f)
            {
                musicChannel.CrossFade(outgameMusic, parInitialCrossFadeLength);
            }
            else
            {
                PlayMusic(outgameMusic, parInitialCrossFadeLength);
            }

            // The next start is scheduled one crossfade length before the clip ends, so the two
            // tracks overlap during the fade: a 120 s clip with a 4 s crossfade restarts at 116 s.
            nextMusicTransitionSequence = DOTween.Sequence().AppendInterval(outgameMusic.length - outgameMusicCrossfadeLength).AppendCallback(() => PlayOutgameMusic(outgameMusicCrossfadeLength));
        }

        public void PlayIngameMusic(float parInitialCrossFadeLength=0f)
        {
            ResetMusicTransitionSequence();

            AudioClip ingameMusic = CollectionUtils.GetRandomItem(ingameMusics);
            PlayMusic(ingameMusic, parInitialCrossFadeLength);
            // Each repeat picks a new track from ingameMusics and crossfades into it over
            // ingameMusicCrossfadeLength.
            nextMusicTransitionSequence = DOTween.Sequence().AppendInterval(ingameMusic.length - ingameMusicCrossfadeLength).AppendCallback(() => PlayIngameMusic(ingameMusicCrossfadeLength)); 
        }

        private void PlayMusic(AudioClip parAudioClip, float parCrossFadeLength = 0f, bool parDoesLoop = false)
        {
            if (parCrossFadeLength > 0f)
            {
                musicChannel.CrossFade(parAudioClip, parCrossFadeLength);
            }
            else
            {
                // Without a crossfade the clip plays once and does not loop; the scheduled
                // sequence provides the continuation.
                musicChannel.Play(parAudioClip, null, 1f, parDoesLoop);
            }
        }

        private void ResetMusicTransitionSequence()
        {
            if (nextMusicTransitionSequence != null)
            {
                nextMusicTransitionSequence.Kill();
                nextMusicTransitionSequence = null;
            }
        }
        
        public void PlayExplosionSound()
        {
            PlaySound(explosionSound);
        }

        public void PlayCoinCollectSound(bool parIsLast)
        {
            AudioClip clip = CollectionUtils.GetRandomItem(coinCollectSounds);
            if (parIsLast)
            {
                // For the last coin, the regular clip chosen above is replaced by a bonus clip.
                clip = CollectionUtils.GetRandomItem(coinCollectBonusSounds);
            }
            PlaySound(clip);
        }

        public void PlayPowerUpSound(PowerUpType parPowerUpType)
        {
            AudioClip clip = GetPowerUpTypeSound(parPowerUpType);
            // A type with no sound in the list plays nothing.
            if (clip != null)
            {
                PlaySound(clip);
            }
        }

        public void PlayObstaclePassedSound()
        {
            AudioClip clip = CollectionUtils.GetRandomItem(obstaclePassedSounds);
            if (clip != null)
            {
                PlaySound(clip);
            }
        }

        public void PlayPowerUpEndSound()
        {
            PlaySound(powerUpEndSound);
        }

        public void SetMusicVolume(float parVolume)
        {
            // Converts a linear volume to decibels for the mixer: 1 gives 0 dB, 0.5 gives about -6
            // dB, 0.1 gives -20 dB, and 0 gives negative infinity.
            musicChannel.SetVolume("MusicVolume", (float) (20f * Math.Log10(parVolume)));
        }

        public void SetSoundsVolume(float parVolume)
        {
            sfxChannel.SetVolume("SfxVolume", (float)(20f * Math.Log10(parVolume)));
        }

        private void PlaySound(AudioClip parAudioClip, float parPitch = 1f)
        {
            sfxChannel.Play(parAudioClip, null, parPitch);
        }

        private AudioClip GetPowerUpTypeSound(PowerUpType parPowerUpType)
        {
            AudioClip clip = null;
            // The loop does not break, so if a type appears more than once, the last matching
            // entry's clip is used.
            foreach (var powerUpTypeToSound in powerUpCollectSounds)
            {
                if (powerUpTypeToSound.PowerUpType == parPowerUpType)
                {
                    clip = powerUpTypeToSound.Sound;
                }
            }

            return clip;
        }
        
    }
}

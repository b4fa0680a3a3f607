/*
 * Plays clips over a fixed pool of AudioSource child objects called layers, so several clips can
 * sound at once. A layer counts as busy while it is in usedLayers. Play frees its layer again
 * after the clip length, and CrossFade fades out every busy layer while fading a new looping layer
 * in. When all layers are busy, the oldest one is reused. Initialize must run before any playback,
 * because the pool starts empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using Tordalor.Utils;
using DG.Tweening;
using UnityEngine.Audio;
using Debug = UnityEngine.Debug;

namespace Tordalor.Audio
{

    /// <summary>
    /// Holds different layers to play multiple audio at the same time.
    /// Can crossfade between layers.
    /// </summary>
    public class SoundChannel : MonoBehaviour
    {
        private static readonly bool SHOW_DEBUG_LOG = false;
        
        [SerializeField]
        private int layerCount;

        [SerializeField]
        private AudioMixerGroup audioMixerGroup;

        /// <summary>
        /// All pooled sources, created by Initialize and parented to this object.
        /// </summary>
        private readonly List<AudioSource> layers = new List<AudioSource>();

        /// <summary>
        /// Busy layers in the order they were taken, so index 0 is the oldest and is the one reused
        /// when the pool is full.
        /// </summary>
        private readonly List<AudioSource> usedLayers = new List<AudioSource>();

        /// <summary>
        /// Fade-in and fade-out sequences still running; the next crossfade kills all of them
        /// before it starts its own.
        /// </summary>
        private readonly List<Sequence> layerSequences = new List<Sequence>();

        /// <summary>
        /// The pending release scheduled by Play for each source; it is overwritten on each play
        /// and killed when the layer is handed out again.
        /// </summary>
        private readonly Dictionary<AudioSource, Sequence> releaseSequences = new Dictionary<AudioSource, Sequence>();


        public void Initialize()
        {
            // The condition is <=, so layerCount + 1 sources are made: with layerCount 4, the
            // layers are Layer01 to Layer05.
            while (layers.Count <= layerCount)
            {
                AudioSource layer = new GameObject($"Layer{layers.Count + 1:D2}").AddComponent<AudioSource>();
                layer.loop = false;
                layer.playOnAwake = false;
                layer.outputAudioMixerGroup = audioMixerGroup;
                layers.Add(layer);
                layer.transform.SetParent(transform, false);
            }
        }

        public void Play(AudioClip parAudioClip, AudioMixerGroup parMixer, float parPitch = 1f, bool parDoesLoop = false)
        {
            AudioSource locAudioSource = GetUnusedLayer();
            if (locAudioSource != null)
            {
                locAudioSource.clip = parAudioClip;
                locAudioSource.loop = parDoesLoop;
                locAudioSource.volume = 1f;
                locAudioSource.pitch = parPitch;
                if (parMixer == null)
                {
                    locAudioSource.outputAudioMixerGroup = audioMixerGroup;
                }
                else
                {
                    locAudioSource.outputAudioMixerGroup = parMixer;
                }

                locAudioSource.Play();
                // The release fires after the clip's length in seconds, freeing the layer for
                // reuse; a looping clip is still released at that time.
                releaseSequences[locAudioSource] = DOTween.Sequence().AppendInterval(parAudioClip.length).AppendCallback(() => ReleaseLayer(locAudioSource));
            }
        }

        public void CrossFade(AudioClip parAudioClip, float parCrossFadeLength, AudioMixerGroup parMixer = null)
        {
            // This runs before a layer is taken, so the new layer is not yet in usedLayers and is
            // not faded out with the others.
            FadeOutCurrentChannels(parCrossFadeLength);

            AudioSource locAudioSource = GetUnusedLayer();
            if (locAudioSource != null)
            {
                locAudioSource.clip = parAudioClip;
                locAudioSource.loop = true;
                locAudioSource.volume = 1f;
                if (parMixer != null)
                {
                    locAudioSource.outputAudioMixerGroup = parMixer;
                }

                locAudioSource.Play();
                // DOFade(0f).From() animates from silent to the volume of 1 set above, giving a
                // fade-in of parCrossFadeLength.
                Sequence newChannelSequence = DOTween.Sequence()
                    .Join(locAudioSource.DOFade(0f, parCrossFadeLength).From());
                layerSequences.Add(newChannelSequence);
            }
        }

        public void SetVolume(string parParameterName, float parVolume)
        {
            audioMixerGroup.audioMixer.SetFloat(parParameterName, parVolume);
        }

        private void FadeOutCurrentChannels(float parCrossFadeLength)
        {
            Sequence newFadeSequence = DOTween.Sequence();

            foreach (Sequence locSequence in layerSequences)
            {
                // Killing an unfinished fade-out also drops its release callback; that layer stays
                // in usedLayers and is faded out again by the loop below.
                locSequence.Kill();
            }

            layerSequences.Clear();

            foreach (AudioSource locAudioSource in usedLayers)
            {
                newFadeSequence.Join(FadeOutLayer(locAudioSource, parCrossFadeLength));
            }
        }

        private Sequence FadeOutLayer(AudioSource parAudioSource, float parCrossFadeLength)
        {
            LogDebugChannelInfo(string.Format("FADE\u00A0OUT LAYER [<color=lightblue>{0}</color>] : clip(<color=orange>{1}</color>-vol:{2})",
                parAudioSource.name, parAudioSource.clip.name, parAudioSource.volume));
            // When the fade completes, the callback returns the layer to the free pool; the
            // sequence is tracked so a later crossfade can cut it short.
            Sequence locFadeSequence = DOTween.Sequence().Join(parAudioSource.DOFade(0f, parCrossFadeLength))
                .AppendCallback(() => ReleaseLayer(parAudioSource));
            layerSequences.Add(locFadeSequence);
            return locFadeSequence;
        }

        private AudioSource GetUnusedLayer()
        {
            AudioSource newLayer = null;
            // When all layers are busy, the oldest used layer is released and reused without being
            // stopped; its pending release is killed below, so it cannot cut off the new clip.
            if (usedLayers.Count >= layers.Count)
            {
                ReleaseLayer(usedLayers[0]);
            }

            // After the release above, this branch is reached only if the pool holds no layers at
            // all; the method then returns null and callers play nothing.
            if (usedLayers.Count >= layers.Count)
            {
                Debug.LogWarning(string.Format("NO\u00A0FREE\u00A0LAYER : CHANNEL [<color=red>{0}</color>]",  name));
            }

            else
            {
                LogDebugChannelInfo(string.Format("{0} LAYER AVAILABLE", layers.Count-usedLayers.Count));
                foreach (AudioSource locAudioSource in layers)
                {
                    if (!usedLayers.Contains(locAudioSource))
                    {
                        // The layer's settings are reset to channel defaults, because a previous
                        // use may have changed its loop, pitch or mixer group.
                        locAudioSource.loop = false;
                        locAudioSource.playOnAwake = false;
                        locAudioSource.outputAudioMixerGroup = audioMixerGroup;
                        locAudioSource.pitch = 1f;

                        // A release still pending from an earlier Play is killed here, so it
                        // cannot free this layer while its new clip plays.
                        if (releaseSequences.TryGetValue(locAudioSource, out Sequence locReleaseSequence))
                        {
                            locReleaseSequence.Kill();
                        }

                        newLayer = locAudioSource;
                        usedLayers.Add(locAudioSource);
                        LogDebugChannelInfo(string.Format("SELECT LAYER [<color=lightblue>{0}</color>] ", locAudioSource.name));
                        break;
                    }
                }
            }
            return newLayer;
        }
        
        private void ReleaseLayer(AudioSource parAudioSource)
        {
            LogDebugChannelInfo(string.Format("RELEASE LAYER [<color=lightblue>{0}</color>] : clip(<color=orange>{1}</color>)", parAudioSource.name, parAudioSource.clip.name));
            // This only marks the layer free; the source keeps its clip and is not stopped.
            usedLayers.Remove(parAudioSource);
        }

        private static void LogDebugChannelInfo(string parDebugInfo)
        {
            if(SHOW_DEBUG_LOG)
                Debug.LogWarning(parDebugInfo);
        }
        


    }

}

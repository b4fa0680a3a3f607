// Stand-in for the Unity engine's audio (namespace UnityEngine): AudioClip with a length and
// AudioSource, which writes each sound it plays to standard error as `[audio] play <clip>`.
using System;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] private float m_Length;

        public float length { get { return m_Length; } }

        public static AudioClip Create(string parName, int parLengthSamples, int parChannels, int parFrequency, bool parStream)
        {
            AudioClip locClip = new AudioClip();
            locClip.name = parName;
            locClip.m_Length = (float)parLengthSamples / parFrequency;
            return locClip;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public AudioMixerGroup outputAudioMixerGroup;
        public bool loop;
        public bool playOnAwake = true;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;

        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }

        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            Console.Error.WriteLine("[audio] play " + clip.name);
        }
    }
}

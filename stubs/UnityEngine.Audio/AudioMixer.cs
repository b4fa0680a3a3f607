// Stand-in for the Unity engine's UnityEngine.Audio: AudioMixer, which records each change of its exposed
// parameters on standard error as `[audio] mixer <name> <value>`, and AudioMixerGroup.
using System;
using System.Globalization;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        public bool SetFloat(string parName, float parValue)
        {
            Console.Error.WriteLine("[audio] mixer " + parName + " " + parValue.ToString("0.##", CultureInfo.InvariantCulture));
            return true;
        }
    }

    public class AudioMixerGroup : Object
    {
        // The setter is host-side (not Unity's API): the mixer this group belongs to.
        public AudioMixer audioMixer { get; set; }
    }
}

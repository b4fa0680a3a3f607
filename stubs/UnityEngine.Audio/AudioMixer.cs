// Stand-in for the Unity engine's UnityEngine.Audio: AudioMixer recording its exposed parameters (each
// change written to standard error as `[audio] mixer <name> <value>`), AudioMixerGroup.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> vParameters = new Dictionary<string, float>();

        public bool SetFloat(string parName, float parValue)
        {
            vParameters[parName] = parValue;
            Console.Error.WriteLine("[audio] mixer " + parName + " " + parValue.ToString("0.##", CultureInfo.InvariantCulture));
            return true;
        }

        // False for a parameter never set.
        public bool GetFloat(string parName, out float parValue)
        {
            return vParameters.TryGetValue(parName, out parValue);
        }
    }

    public class AudioMixerGroup : Object
    {
        // The setter is host-side (not Unity's API): the mixer this group belongs to.
        public AudioMixer audioMixer { get; set; }
    }
}

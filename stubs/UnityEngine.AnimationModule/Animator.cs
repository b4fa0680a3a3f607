// Stand-in for the Unity engine's Animator: plays no animation, records the triggers set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private List<string> vTriggers;

        // Host-side (not Unity's API): every trigger set so far, in order.
        public List<string> FiredTriggers { get { return vTriggers ?? (vTriggers = new List<string>()); } }

        public void SetTrigger(string parName) { FiredTriggers.Add(parName); }
    }
}

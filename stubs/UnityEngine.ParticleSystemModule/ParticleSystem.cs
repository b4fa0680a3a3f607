// Stand-in for the Unity engine's ParticleSystem: draws nothing, counts the particles emitted.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        // Host-side (not Unity's API): the number of particles emitted so far.
        public int EmittedCount { get; private set; }

        public void Emit(int parCount) { EmittedCount += parCount; }
    }
}

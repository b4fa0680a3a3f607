// Stand-in for the Unity engine: the host-side calls that the example program and the tests use
// to drive the engine stand-in. Not part of Unity's API.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineHost
    {
        // Fixed frame length, 60 frames a second.
        public const float FrameDeltaTime = 1f / 60f;

        // Other stand-in parts (DOTween, ads, cloud...) clear their static state here.
        public static event Action OnReset;

        // Called once a frame after coroutines, with the scaled delta time (DOTween and the saved-game
        // stand-in's answers hook here).
        public static event Action<float> OnTweenUpdate;

        // Exceptions thrown by lifecycle messages and coroutines (logged and swallowed, as Unity does).
        public static readonly List<Exception> Exceptions = new List<Exception>();

        // Runs one frame: Start as due, Update, coroutines, tweens, LateUpdate, then the
        // end-of-frame Destroy with OnDestroy.
        public static void RunFrame() { Engine.RunFrame(); }

        // Clears every static state of the stand-in: objects, time, input, PlayerPrefs, Resources, Random.
        public static void Reset()
        {
            Engine.Reset();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            Resources.Reset();
            Random.InitState(Environment.TickCount);
            Exceptions.Clear();
            if (OnReset != null)
            {
                OnReset();
            }
        }

        // Input for the next frames: mouse position in screen pixels and button 0 state.
        public static void SetMouse(Vector3 parPosition, bool parPressed) { Input.SetMouse(parPosition, parPressed); }
        // A key held down (true) or released (false); GetKeyDown/GetKeyUp answer on the frame it changes.
        public static void SetKey(KeyCode parKey, bool parPressed) { Input.SetKey(parKey, parPressed); }

        public static void SetPrefsFile(string parPath) { PlayerPrefs.SetFile(parPath); }
        public static void SetResourcesFolder(string parPath) { Resources.vFolder = parPath; }
        // A named object (a prefab, a material, a sprite) that Resources and ScriptableObject fields can name.
        public static void RegisterResource(string parName, Object parObject) { Resources.vRegistered[parName] = parObject; }
        public static void SeedRandom(int parSeed) { Random.InitState(parSeed); }

        // A prefab object: outside the scene, no lifecycle message runs on it or on its children;
        // Instantiate makes live copies. Give parParent to build the prefab's children.
        public static GameObject CreatePrefab(string parName, Transform parParent = null)
        {
            GameObject locPrefab = new GameObject(parName, true);
            if (parParent != null)
            {
                locPrefab.vTransform.SetParent(parParent, false);
            }
            return locPrefab;
        }

        internal static void RaiseTweenUpdate(float parDeltaTime)
        {
            if (OnTweenUpdate != null)
            {
                OnTweenUpdate(parDeltaTime);
            }
        }
    }
}

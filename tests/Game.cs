// The tests' shared helper: builds the example scene in a temporary folder, runs host commands like a
// player, steers the ball onto items, and reads the saved PlayerPrefs file and the log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Example;
using Newtonsoft.Json.Linq;
using Tordalor;
using Tordalor.PipeItems;
using Tordalor.Tordalor.Avatars;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public abstract class Game : IDisposable
    {
        protected readonly string Dir = Path.Combine(Path.GetTempPath(), "tordalor-" + Guid.NewGuid().ToString("N"));
        protected readonly StringWriter Log = new StringWriter();
        private readonly TextWriter vError = Console.Error;

        protected Game()
        {
            Directory.CreateDirectory(Dir);
            Console.SetError(Log);
        }

        public void Dispose()
        {
            Console.SetError(vError);
            Directory.Delete(Dir, true);
        }

        protected Scene Scene;

        protected string PrefsFile => Path.Combine(Dir, "prefs.json");
        protected string CloudDir => Path.Combine(Dir, "cloud");

        // Builds the scene on the prefs file (and the cloud folder when asked) and runs the first frames.
        protected void Launch(string parResources = null, bool parCloud = false, bool parNoAds = false, int parSeed = 1)
        {
            Directory.CreateDirectory(CloudDir);
            Scene = Scene.Build(new SceneOptions { ResourcesFolder = parResources, PrefsFile = PrefsFile, CloudFolder = parCloud ? CloudDir : null, Seed = parSeed, NoAds = parNoAds });
            new Host(TextWriter.Null).Start();
        }

        // Runs the command lines; returns what they printed.
        protected static string Run(params string[] parLines)
        {
            StringWriter locOut = new StringWriter();
            Host locHost = new Host(locOut);
            foreach (string locLine in parLines)
            {
                locHost.Run(locLine);
            }
            return locOut.ToString();
        }

        protected static string Show()
        {
            return Run("show");
        }

        // Waits until the screen shows the text (at most the seconds); returns the last screen.
        protected static string WaitFor(string parText, float parSeconds = 60f)
        {
            string locScreen = Show();
            for (float t = 0; t < parSeconds && !locScreen.Contains(parText); t += 0.25f)
            {
                Host.Frames(15);
                locScreen = Show();
            }
            return locScreen;
        }

        // Starts level 1 from the menu and passes its drag tutorial.
        protected static string StartFirstLevel()
        {
            return Run("click ContinueButton", "drag 540 1500 800 1200 0.2", "show");
        }

        // A copy of the shipped resources with each named JSON file edited.
        protected string Data(params (string File, Action<JObject> Edit)[] parEdits)
        {
            string locFolder = Path.Combine(Dir, "res" + Guid.NewGuid().ToString("N"));
            foreach (string locFile in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), "*", SearchOption.AllDirectories))
            {
                string locTarget = Path.Combine(locFolder, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "Resources"), locFile));
                Directory.CreateDirectory(Path.GetDirectoryName(locTarget));
                File.Copy(locFile, locTarget);
            }
            foreach (var locEdit in parEdits)
            {
                string locPath = Path.Combine(locFolder, locEdit.File);
                JObject locJson = JObject.Parse(File.ReadAllText(locPath));
                locEdit.Edit(locJson);
                File.WriteAllText(locPath, locJson.ToString());
            }
            return locFolder;
        }

        // A level whose obstacles never appear (every chance 0), with the given obstacle count.
        protected static Action<JObject> NoObstacles(int parObstaclesCount)
        {
            return parJson =>
            {
                parJson["obstaclesCount"] = parObstaclesCount;
                foreach (JToken locDescriptor in parJson["obstacleDescriptors"])
                {
                    locDescriptor["chance"] = 0;
                }
            };
        }

        // Writes the prefs file from key/value pairs (int, float or string values).
        protected void Prefs(params object[] parPairs)
        {
            JObject locJson = new JObject();
            for (int i = 0; i + 1 < parPairs.Length; i += 2)
            {
                object locValue = parPairs[i + 1];
                locJson[(string)parPairs[i]] = new JObject { { locValue is int ? "int" : locValue is float ? "float" : "string", JToken.FromObject(locValue) } };
            }
            File.WriteAllText(PrefsFile, locJson.ToString());
        }

        // A value of the saved prefs file, or null.
        protected JToken Saved(string parKey)
        {
            JToken locEntry = JObject.Parse(File.ReadAllText(PrefsFile))[parKey];
            return locEntry == null ? null : ((JProperty)locEntry.First).Value;
        }

        protected static int Number(string parScreen, string parPattern)
        {
            Match locMatch = Regex.Match(parScreen, parPattern);
            Assert.True(locMatch.Success, "no " + parPattern + " in:\n" + parScreen);
            return int.Parse(locMatch.Groups[1].Value);
        }

        protected static void NoExceptions()
        {
            Assert.True(EngineHost.Exceptions.Count == 0, string.Join("\n", EngineHost.Exceptions));
        }

        // Ring angle of a point around the tunnel's axis at the ball (the X axis), as items and
        // the ball are placed.
        private static float Angle(Vector3 parPoint)
        {
            return Mathf.Atan2(-parPoint.z, -parPoint.y) * Mathf.Rad2Deg;
        }

        // Holds the mouse and turns it around the screen centre so the ball meets the nearest
        // active item of the type, for the seconds; like a player following an item with a finger.
        protected static void Steer<T>(float parSeconds) where T : PipeItem
        {
            Vector2 locCentre = new Vector2(540f, 960f);
            float locPhase = 0f;
            EngineHost.SetMouse(locCentre + new Vector2(300f, 0f), true);
            Host.Frames(1);
            Transform locBall = UnityEngine.Object.FindObjectOfType<AvatarCollider>().transform;
            for (int i = 0; i < parSeconds * Host.FRAMES_PER_SECOND; i++)
            {
                Vector3 locBallPosition = locBall.position;
                TordalorSphereCollider locTarget = UnityEngine.Object.FindObjectsOfType<T>()
                    .Where(parItem => parItem.gameObject.activeInHierarchy)
                    .SelectMany(parItem => parItem.GetComponentsInChildren<TordalorSphereCollider>())
                    .Where(parCollider => parCollider.gameObject.activeInHierarchy)
                    .OrderBy(parCollider => (parCollider.Center - locBallPosition).sqrMagnitude).FirstOrDefault();
                if (locTarget != null)
                {
                    float locDelta = Mathf.DeltaAngle(Angle(locBallPosition), Angle(locTarget.Center));
                    locPhase += Mathf.Clamp(locDelta, -20f, 20f) * 0.01f;
                }
                EngineHost.SetMouse(locCentre + 300f * new Vector2(Mathf.Cos(locPhase), Mathf.Sin(locPhase)), true);
                Host.Frames(1);
            }
            EngineHost.SetMouse(locCentre, false);
            Host.Frames(1);
        }
    }
}

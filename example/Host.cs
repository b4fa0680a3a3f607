// The example host: runs frames and the typed commands (wait, click, drag, key, slide, toggle,
// show, inspect, quit), writing what they print to a TextWriter.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TMPro;
using Tordalor;
using Tordalor.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Object = UnityEngine.Object;

namespace Example
{
    public class Host
    {
        /// <summary>
        /// Converts seconds in `wait` and `drag` to whole frames: 0.5 seconds becomes 30 frames.
        /// </summary>
        public const int FRAMES_PER_SECOND = 60;
        public const int START_FRAMES = 3;

        /// <summary>
        /// Every command's output and its error line go here; set once by the constructor.
        /// </summary>
        private readonly TextWriter vOut;

        public Host(TextWriter parOut)
        {
            vOut = parOut;
        }

        /// <summary>
        /// Advances by one EngineHost.RunFrame per count; zero or a negative count runs no frame.
        /// </summary>
        public static void Frames(int parCount)
        {
            for (int i = 0; i < parCount; i++)
            {
                EngineHost.RunFrame();
            }
        }

        // The first frames, so every Start has run.
        public void Start()
        {
            Frames(START_FRAMES);
        }

        // Runs one command line; false once the line is `quit`. An error prints one line.
        public bool Run(string parLine)
        {
            // Splits on spaces and tabs and drops empty entries, so runs of blanks are fine and a
            // blank line yields no words. Command names match case-sensitively, and words past
            // those a command reads are ignored.
            string[] locWords = parLine.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (locWords.Length == 0)
            {
                return true;
            }
            try
            {
                switch (locWords[0])
                {
                    case "quit":
                        return false;
                    case "wait":
                        // Rounds to frames but never below one: `wait 0.5` runs 30 frames, and
                        // `wait 0` or `wait 0.005` (0.3 rounds to 0) still runs 1.
                        Frames(Math.Max(1, (int)Math.Round(Number(locWords, 1) * FRAMES_PER_SECOND)));
                        break;
                    case "click":
                        Click(Name(locWords));
                        break;
                    case "drag":
                        // Words 1 and 2 are the start point, 3 and 4 the end point, 5 the seconds;
                        // both points get z 0, as in `drag 100 200 300 200 0.5`.
                        Drag(new Vector3(Number(locWords, 1), Number(locWords, 2)), new Vector3(Number(locWords, 3), Number(locWords, 4)), Number(locWords, 5));
                        break;
                    case "key":
                        // Key names are parsed ignoring case, so `key space` and `key Space` are
                        // the same KeyCode; an unknown name throws an ArgumentException whose
                        // message is printed.
                        Key((KeyCode)Enum.Parse(typeof(KeyCode), Name(locWords), true));
                        break;
                    case "slide":
                        // Sets the value directly, then runs one frame so whatever reacts to the
                        // change has run before the next command.
                        Find<Slider>(locWords[1]).value = Number(locWords, 2);
                        Frames(1);
                        break;
                    case "toggle":
                        Toggle locToggle = Find<Toggle>(Name(locWords));
                        // Flips the state rather than setting it, so two `toggle` commands on one
                        // name restore it.
                        locToggle.isOn = !locToggle.isOn;
                        Frames(1);
                        break;
                    case "show":
                        Show();
                        break;
                    case "inspect":
                        Transform locTransform = Find<Transform>(Name(locWords));
                        // Position is in world space, rotation is the local Euler angles.
                        vOut.WriteLine("{0} position {1} rotation {2}", locTransform.name, Format(locTransform.position), Format(locTransform.localEulerAngles));
                        break;
                    default:
                        throw new ArgumentException("unknown command " + locWords[0]);
                }
            }
            catch (Exception locException)
            {
                // A missing word (IndexOutOfRangeException) or an unparsable number
                // (FormatException) prints `bad arguments for` and the command; any other
                // exception prints its own message.
                vOut.WriteLine("error: " + (locException is IndexOutOfRangeException || locException is FormatException
                    ? "bad arguments for " + locWords[0] : locException.Message));
            }
            // Errors keep the session going; only `quit` returns false.
            return true;
        }

        /// <summary>
        /// Takes buttons in hierarchy order among active objects named parName and presses the
        /// first that is interactable and enabled. If some match the name but none qualify, the
        /// error says the name is disabled; if none match, it says there is no such button.
        /// </summary>
        public void Click(string parName)
        {
            Button locDisabled = null;
            foreach (Button locButton in All<Button>(parName))
            {
                if (locButton.interactable && locButton.enabled)
                {
                    locButton.Press();
                    Frames(1);
                    return;
                }
                locDisabled = locButton;
            }
            throw new ArgumentException(locDisabled != null ? parName + " is disabled" : "no button " + parName);
        }

        // Press at the first point, move to the second frame by frame over the seconds, release.
        public void Drag(Vector3 parFrom, Vector3 parTo, float parSeconds)
        {
            EngineHost.SetMouse(parFrom, true);
            Frames(1);
            // Same seconds-to-frames rule as `wait`: 0.5 seconds gives 30 steps, 0 still gives
            // one.
            int locFrames = Math.Max(1, (int)Math.Round(parSeconds * FRAMES_PER_SECOND));
            // Starting at i = 1 makes the first move leave the press point, and the last, at
            // fraction locFrames / locFrames = 1, lands exactly on parTo. With 30 steps the
            // fractions run 1/30 to 30/30, and the drag takes 32 frames counting press and
            // release.
            for (int i = 1; i <= locFrames; i++)
            {
                EngineHost.SetMouse(Vector3.Lerp(parFrom, parTo, (float)i / locFrames), true);
                Frames(1);
            }
            EngineHost.SetMouse(parTo, false);
            Frames(1);
        }

        /// <summary>
        /// The key is down for one frame and up for the next, so each state gets a frame of its
        /// own.
        /// </summary>
        public void Key(KeyCode parKey)
        {
            EngineHost.SetKey(parKey, true);
            Frames(1);
            EngineHost.SetKey(parKey, false);
            Frames(1);
        }

        // The screen: active texts as `NAME: text`, buttons as `[NAME]`, sliders, toggles and gauges
        // (images named *Gauge) as `{NAME: value}`, in hierarchy order.
        public void Show()
        {
            foreach (GameObject locObject in ActiveObjects())
            {
                // Components print in the order the object returns them, so an object with a text
                // and a button prints two lines.
                foreach (Component locComponent in locObject.GetComponents<Component>())
                {
                    // Counts both TextMeshPro and legacy UI texts; an empty text prints nothing,
                    // so a label whose text is still unset stays silent.
                    string locText = locComponent is TMP_Text ? ((TMP_Text)locComponent).text : locComponent is Text ? ((Text)locComponent).text : null;
                    if (!string.IsNullOrEmpty(locText))
                    {
                        // Newlines become spaces so every entry takes one output line.
                        vOut.WriteLine("{0}: {1}", locObject.name, locText.Replace("\n", " "));
                    }
                    else if (locComponent is Button)
                    {
                        // A non-interactable button shows as `[NAME disabled]`, the same case
                        // `click` refuses.
                        vOut.WriteLine(((Button)locComponent).interactable ? "[{0}]" : "[{0} disabled]", locObject.name);
                    }
                    else if (locComponent is Slider)
                    {
                        // Doubled braces print literal braces; "0.##" keeps up to two decimals in
                        // invariant culture, so 0.333 prints `{MusicSlider: 0.33}` and 1 prints
                        // `1`.
                        vOut.WriteLine("{{{0}: {1}}}", locObject.name, ((Slider)locComponent).value.ToString("0.##", CultureInfo.InvariantCulture));
                    }
                    else if (locComponent is Image && locObject.name.EndsWith("Gauge"))
                    {
                        vOut.WriteLine("{{{0}: {1}}}", locObject.name, ((Image)locComponent).fillAmount.ToString("0.##", CultureInfo.InvariantCulture));
                    }
                    else if (locComponent is Toggle)
                    {
                        vOut.WriteLine("{{{0}: {1}}}", locObject.name, ((Toggle)locComponent).isOn ? "on" : "off");
                    }
                }
            }
        }

        // Every active object, the roots in creation order, each depth first. Level and skin cells
        // are named after their level and skin first, the game over's proceed button after its role.
        public static List<GameObject> ActiveObjects()
        {
            // Renaming runs before the walk so `show`, `click` and Find all see the current names.
            NameCells();
            List<GameObject> locResult = new List<GameObject>();
            foreach (Transform locTransform in Object.FindObjectsOfType<Transform>())
            {
                // Only roots start a walk; AddActive descends into children itself.
                if (locTransform.parent == null)
                {
                    AddActive(locTransform, locResult);
                }
            }
            return locResult;
        }

        /// <summary>
        /// Returns, in hierarchy order, the first T on each active object whose name equals parName
        /// exactly; names are case-sensitive and every duplicate is kept.
        /// </summary>
        public static List<T> All<T>(string parName) where T : Component
        {
            List<T> locResult = new List<T>();
            foreach (GameObject locObject in ActiveObjects())
            {
                T locComponent = locObject.GetComponent<T>();
                if (locObject.name == parName && locComponent != null)
                {
                    locResult.Add(locComponent);
                }
            }
            return locResult;
        }

        /// <summary>
        /// Takes the first match in hierarchy order, or throws with the type's name in lower case,
        /// such as `no active slider MusicSlider`.
        /// </summary>
        public static T Find<T>(string parName) where T : Component
        {
            List<T> locAll = All<T>(parName);
            if (locAll.Count == 0)
            {
                throw new ArgumentException("no active " + typeof(T).Name.ToLowerInvariant() + " " + parName);
            }
            return locAll[0];
        }

        private static void AddActive(Transform parTransform, List<GameObject> parResult)
        {
            // activeInHierarchy is false for an inactive object and for everything under it, so
            // returning here drops the whole subtree.
            if (!parTransform.gameObject.activeInHierarchy)
            {
                return;
            }
            parResult.Add(parTransform.gameObject);
            // Of a scroll snap's pages, only the current one is on the screen.
            HorizontalScrollSnap locPages = parTransform.GetComponent<HorizontalScrollSnap>();
            for (int i = 0; i < parTransform.childCount; i++)
            {
                // Only the child whose index equals CurrentPage is walked: with CurrentPage 1,
                // only the second child and its subtree are listed.
                if (locPages == null || i == locPages.CurrentPage)
                {
                    AddActive(parTransform.GetChild(i), parResult);
                }
            }
        }

        /// <summary>
        /// Renames objects on every call, so their names follow the current state rather than the
        /// names they were built with.
        /// </summary>
        private static void NameCells()
        {
            // The proceed button is named after what it does now.
            foreach (GameOverLayout locLayout in Object.FindObjectsOfType<GameOverLayout>())
            {
                // Reads the layout's currentGameStartButtonState and proceedButton fields by name.
                object locState = Wiring.Field(typeof(GameOverLayout), "currentGameStartButtonState").GetValue(locLayout);
                ((Button)Wiring.Field(typeof(GameOverLayout), "proceedButton").GetValue(locLayout)).name =
                    (GameStartButtonState)locState == GameStartButtonState.NEXT ? "NextLevelButton" : "RetryButton";
            }
            foreach (LevelSelectionCellLayout locCell in Object.FindObjectsOfType<LevelSelectionCellLayout>())
            {
                // The name is "Level" plus the number text: a cell showing "12" becomes `Level12`,
                // which `click Level12` then matches.
                locCell.name = "Level" + ((TMP_Text)Wiring.Field(typeof(LevelSelectionCellLayout), "levelNumberText").GetValue(locCell)).text;
            }
            foreach (AvatarSelectionCellLayout locCell in Object.FindObjectsOfType<AvatarSelectionCellLayout>())
            {
                AvatarSkin locSkin = (AvatarSkin)Wiring.Field(typeof(AvatarSelectionCellLayout), "avatarSkin").GetValue(locCell);
                // A cell without a skin keeps its current name.
                if (locSkin != null)
                {
                    locCell.name = "Skin" + locSkin.Name;
                }
            }
        }

        /// <summary>
        /// The command's first argument; a command given alone throws IndexOutOfRangeException,
        /// which is reported as bad arguments.
        /// </summary>
        private static string Name(string[] parWords)
        {
            return parWords[1];
        }

        private static float Number(string[] parWords, int parIndex)
        {
            // Invariant culture makes the dot the decimal separator whatever the machine's locale.
            return float.Parse(parWords[parIndex], CultureInfo.InvariantCulture);
        }

        private static string Format(Vector3 parVector)
        {
            // Up to three decimals with trailing zeros dropped: (1, 0.5, -0.1254) prints `(1, 0.5,
            // -0.125)`.
            return string.Format(CultureInfo.InvariantCulture, "({0:0.###}, {1:0.###}, {2:0.###})", parVector.x, parVector.y, parVector.z);
        }
    }
}

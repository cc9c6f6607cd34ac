// The host's part of the engine: starts the game on the scene table, and carries out the
// commands (frames, input, UI calls, contacts) that stand for the phone and its player.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Runner
{
    public static class Host
    {
        static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        /// <summary>A new start of the game: the player's data folder, the server, the first scene.</summary>
        public static void Start(string dataDir, string server, int? seed, string scene)
        {
            // Setting both the thread default and the current culture to invariant makes number
            // parsing and printing use a '.' decimal point, here and in game code that parses with
            // the default culture.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = Invariant;
            Player.Reset();
            // A relative data folder is resolved once against the working directory, so later
            // directory changes do not move the player's data.
            Application.persistentDataPath = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(Application.persistentDataPath);
            // Without a seed, UnityEngine.Random keeps whatever state it had, so random choices in
            // scenes differ from run to run.
            if (seed.HasValue) UnityEngine.Random.InitState(seed.Value);
            Scenes.Register(server);
            Player.SceneChanged = change => Player.Out.WriteLine("scene: " + change);
            // The first scene goes through Execute like any typed command, so a bad scene name
            // prints an "error: load: ..." line rather than stopping the start.
            Execute("load " + scene);
        }

        public static void Execute(string line)
        {
            // Splitting with RemoveEmptyEntries lets words be separated by runs of spaces; blank
            // lines and lines whose first word begins with # do nothing.
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) return;
            try
            {
                // A command with too few words fails on its array index and lands in the catch
                // below as one error line. A TargetInvocationException passes through the filter
                // and is not printed here.
                Run(w, line.Trim());
            }
            catch (Exception e) when (!(e is TargetInvocationException))
            {
                Player.Out.WriteLine("error: " + w[0] + ": " + e.Message);
            }
        }

        static float F(string s) { return float.Parse(s, Invariant); }

        static void Run(string[] w, string line)
        {
            switch (w[0])
            {
                case "load":
                case "add":
                    // Single replaces the open scenes and Additive keeps them, which is what lets
                    // Find prefer the newest scene's objects.
                    SceneManager.LoadScene(w[1], w[0] == "add" ? LoadSceneMode.Additive : LoadSceneMode.Single);
                    Player.LoadPendingScenes();
                    break;
                case "run":
                    // Runs exactly N frames; zero or a negative count runs none.
                    for (int i = int.Parse(w[1]); i > 0; i--) Player.Frame();
                    break;
                case "wait":
                    // Frames run while time remains, so the count rounds up: with a FrameStep of
                    // 0.1, "wait 0.25" runs three frames (0.25, 0.15 and 0.05 are all above zero).
                    for (float t = F(w[1]); t > 0; t -= Player.FrameStep) Player.Frame();
                    break;
                case "call": Call(w); break;
                // For example "accel 0 0 -3" has magnitude 3, above the exercises'
                // MagnitudeThreshold of 2, while "accel 0 0 -1" reads as a phone lying still.
                case "accel": Input.acceleration = new Vector3(F(w[1]), F(w[2]), F(w[3])); break;
                case "touch":
                    // The phase name is matched without regard to case, for example "touch began
                    // 100 200". The delta is used only when both of its numbers follow; a single
                    // extra number is ignored and the delta stays zero.
                    Input.SetTouch(new Touch
                    {
                        phase = (TouchPhase)Enum.Parse(typeof(TouchPhase), w[1], true),
                        position = new Vector2(F(w[2]), F(w[3])),
                        deltaPosition = w.Length > 5 ? new Vector2(F(w[4]), F(w[5])) : Vector2.zero,
                    });
                    break;
                case "mouse":
                    Input.mousePosition = new Vector3(F(w[2]), F(w[3]));
                    // The first flag is true for every word except "up", the second only for
                    // "down", and the third only for "up". Any other word, such as "move", counts
                    // as held.
                    Input.SetMouse(w[1] != "up", w[1] == "down", w[1] == "up");
                    break;
                // The key name is matched against KeyCode without regard to case.
                case "key": Input.SetKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); break;
                case "pause": Player.Broadcast("OnApplicationPause", true); break;
                case "resume": Player.Broadcast("OnApplicationPause", false); break;
                // The text is everything after the object's name, found from index 5 (just past
                // "type "), so inner spaces survive: "type Name  hello world" sets "hello world".
                case "type":
                    (Find(w[1]).GetComponent<InputField>() ?? throw new ArgumentException("no InputField on " + w[1])).text = line.Substring(line.IndexOf(w[1], 5) + w[1].Length).Trim();
                    break;
                case "trigger":
                case "collide":
                    Player.Contact(Find(w[1]), Find(w[2]), w[0] == "trigger");
                    break;
                // Without an object name, View.Show receives null.
                case "show": View.Show(w.Length > 1 ? Find(w[1]) : null); break;
                case "inspect": View.Inspect(w[1]); break;
                case "prefs":
                    foreach (var p in PlayerPrefs.Entries) Player.Out.WriteLine("pref: " + p.Key + " = " + p.Value);
                    break;
                default: throw new ArgumentException("unknown command");
            }
        }

        /// <summary>An object by name, active ones first, then the newest scene's (the one on top).</summary>
        public static GameObject Find(string name)
        {
            // Inactive objects are still found, after every active object with the same name.
            // Among equals, the higher Depth wins.
            return Player.Objects.OrderBy(g => g.activeInHierarchy ? 0 : 1).ThenByDescending(Depth).FirstOrDefault(g => g.name == name)
                ?? throw new ArgumentException("no object " + name);
        }

        /// <summary>The component TYPE (on OBJECT), as TYPE[#OBJECT] names it, active ones first (a button may call a component on an inactive object), then the newest scene's.</summary>
        public static Component FindComponent(string spec)
        {
            string[] parts = spec.Split('#');
            // The type is matched by its short class name, without namespace. For example
            // "Button#Play" picks a Button on an object named Play, and "Button" alone picks the
            // first Button in the same order that Find uses.
            return Player.AllComponents().OrderBy(c => c.gameObject.activeInHierarchy ? 0 : 1).ThenByDescending(c => Depth(c.gameObject))
                    .FirstOrDefault(c => c.GetType().Name == parts[0] && (parts.Length == 1 || c.gameObject.name == parts[1]))
                ?? throw new ArgumentException("no component " + spec);
        }

        /// <summary>A scene's handle (its hash) rises with each load.</summary>
        static int Depth(GameObject g) { return g.scene.GetHashCode(); }

        /// <summary>
        /// The words are "call TARGET METHOD ARGS...". The method is picked by name and argument
        /// count only; parameter types are not compared.
        /// </summary>
        static void Call(string[] w)
        {
            // GameObject#OBJECT: a button that shows or hides an object (SetActive) in the scene's own wiring.
            object target = w[1].StartsWith("GameObject#") ? Find(w[1].Substring("GameObject#".Length)) : FindComponent(w[1]);
            string[] args = w.Skip(3).ToArray();
            MethodInfo method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.Name == w[2] && m.GetParameters().Length == args.Length)
                ?? throw new ArgumentException(target.GetType().Name + " has no method " + w[2] + " taking " + args.Length + " arguments");
            // Each argument is converted to its parameter's type by Convert. A failure there is
            // reported by Execute as an error line.
            object[] values = method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
            object result;
            try
            {
                // Invoke wraps anything the game method throws, so it is caught here and not by
                // Execute.
                result = method.Invoke(target, values);
            }
            catch (TargetInvocationException e)
            {
                // The inner exception goes to the game's log, and the command ends without an
                // "error:" line.
                Debug.LogException(e.InnerException);
                return;
            }
            // A method that returns an IEnumerator is started as a coroutine on the target, the
            // way a Unity button would start it.
            if (result is IEnumerator routine) ((MonoBehaviour)target).StartCoroutine(routine);
        }

        static object Convert(string arg, Type to)
        {
            // Object and component arguments are looked up by object name through Find, with the
            // same active-first and newest-scene rule.
            if (to == typeof(GameObject)) return Find(arg);
            if (typeof(Component).IsAssignableFrom(to)) return Find(arg).GetComponent(to);
            // Enum names are matched without regard to case.
            if (to.IsEnum) return Enum.Parse(to, arg, true);
            // Anything else goes through ChangeType with the invariant culture, so "1.5" becomes
            // 1.5 and "true" becomes true.
            return System.Convert.ChangeType(arg, to, Invariant);
        }
    }
}

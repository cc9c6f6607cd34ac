// Stand-in for Unity's engine services (Time, Input, Screen, Camera, Debug, Application,
// Handheld, Resources, PlayerPrefs, JsonUtility, yield instructions, attributes), written from
// the game's callers. The host (StandIn.Player and the Runner) sets time and input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIn;

namespace UnityEngine
{
    public static class Time
    {
        internal static bool inFixed;
        static float frameDelta;

        public static float time { get; private set; }
        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : frameDelta; } }

        internal static void Advance(float step)
        {
            frameDelta = step * timeScale;
            time += frameDelta;
        }

        internal static void Reset()
        {
            time = frameDelta = 0;
            timeScale = 1;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode { None = 0, A = 97 }

    /// <summary>Input as the host sets it each frame.</summary>
    public static class Input
    {
        static readonly List<Touch> touches = new List<Touch>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static bool mouseHeld, mouseDown, mouseUp;

        /// <summary>A phone lying still on its back.</summary>
        public static Vector3 acceleration { get; set; } = new Vector3(0, 0, -1);

        public static Vector3 mousePosition { get; set; }

        public static int touchCount { get { return touches.Count; } }

        public static Touch GetTouch(int index) { return touches[index]; }

        /// <summary>
        /// Only button 0 is tracked, so other buttons always read false, while Unity also reports
        /// the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }

        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }

        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        /// <summary>A touch for the next frame; as on a phone, the first touch also drives the mouse.</summary>
        public static void SetTouch(Touch touch)
        {
            touches.Add(touch);
            if (touches.Count > 1) return;
            mousePosition = touch.position;
            if (touch.phase == TouchPhase.Began) SetMouse(true, true, false);
            else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) SetMouse(false, false, true);
            else SetMouse(true, false, false);
        }

        public static void SetMouse(bool held, bool down, bool up)
        {
            mouseHeld = held;
            mouseDown = down;
            mouseUp = up;
        }

        public static void SetKeyDown(KeyCode key) { keysDown.Add(key); }

        internal static void EndFrame()
        {
            touches.Clear();
            keysDown.Clear();
            mouseDown = mouseUp = false;
        }

        internal static void Reset()
        {
            EndFrame();
            mouseHeld = false;
            acceleration = new Vector3(0, 0, -1);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is fixed at 1280x720, whatever the window; Unity reports the actual
        /// resolution.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;


        public static Camera main
        {
            // Unlike Unity, which takes the first enabled camera tagged MainCamera, this checks
            // only that the object is active, not whether the camera component is enabled.
            get { return Player.AllComponents().OfType<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera" && c.gameObject.activeInHierarchy); }
        }

        /// <summary>Orthographic: the screen's centre is the camera's position, orthographicSize is half the height.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // Every camera is treated as orthographic and its rotation is ignored; Unity also
            // projects through perspective cameras and rotated views.
            float unit = orthographicSize * 2 / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Player.Out.WriteLine("log: " + message); }

        /// <summary>
        /// The context object is ignored; in Unity it picks out the object the message belongs to.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }

        public static void LogError(object message) { Player.Out.WriteLine("error: " + message); }

        /// <summary>As Unity writes an exception from a script: its type, message and the script's frame.</summary>
        public static void LogException(Exception e)
        {
            System.Reflection.MethodBase frame = new System.Diagnostics.StackTrace(e, false).GetFrames().Select(f => f.GetMethod())
                .FirstOrDefault(m => m?.DeclaringType != null && m.DeclaringType.Assembly != typeof(Debug).Assembly && !(m.DeclaringType.Namespace ?? "").StartsWith("System"));
            string where = "";
            if (frame != null)
            {
                Type type = frame.DeclaringType;
                string method = frame.Name;
                if (type.Name.StartsWith("<")) { method = type.Name.Substring(1, type.Name.IndexOf('>') - 1); type = type.DeclaringType; }
                where = " (at " + type.FullName + "." + method + ")";
            }
            Player.Out.WriteLine("error: " + e.GetType().FullName + ": " + e.Message + where);
        }

        /// <summary>
        /// Nothing is drawn; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }

        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        /// <summary>The folder that the host names.</summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), ".player");

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        /// <summary>
        /// Always false, so branches meant for the Unity editor never run here.
        /// </summary>
        public static bool isEditor { get { return false; } }

        /// <summary>
        /// No browser opens; the address is only written out.
        /// </summary>
        public static void OpenURL(string url) { Player.Out.WriteLine("device: open url " + url); }

        public static void LoadLevel(int index) { SceneManagement.SceneManager.LoadScene(index); }

        public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }

    }

    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

    public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

    public static class Handheld
    {
        public static void Vibrate() { Player.Out.WriteLine("device: vibrate"); }

        /// <summary>
        /// Only the path is written and true returned; bgColor and mode are ignored and no movie
        /// plays, unlike Unity on a phone.
        /// </summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode mode)
        {
            Player.Out.WriteLine("device: movie " + path);
            return true;
        }

        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode mode, FullScreenMovieScalingMode scaling)
        {
            // The scaling mode is dropped.
            return PlayFullScreenMovie(path, bgColor, mode);
        }
    }

    public static class Resources
    {
        /// <summary>Missing art: a blank placeholder named after what it stands for.</summary>
        public static T Load<T>(string path) where T : Object
        {
            // Any path gives a new empty asset named after its file name, where Unity returns null
            // when nothing is at the path.
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = Path.GetFileName(path);
            return asset;
        }

        /// <summary>
        /// Returns a finished operation without unloading anything.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1 }; }
    }

    /// <summary>Saved in persistentDataPath/playerprefs.json, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        internal static Dictionary<string, object> All
        {
            get
            {
                if (prefs == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    prefs = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                        foreach (var p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
                            prefs[p.Name] = p.Value.Type == JTokenType.Integer ? (object)p.Value.Value<int>()
                                : p.Value.Type == JTokenType.Float ? (object)p.Value.Value<float>() : p.Value.Value<string>();
                }
                return prefs;
            }
        }

        /// <summary>The saved keys and values, in key order.</summary>
        public static IEnumerable<KeyValuePair<string, object>> Entries { get { return All.OrderBy(p => p.Key, StringComparer.Ordinal); } }

        static void Set(string key, object value)
        {
            All[key] = value;
            // Each change is written to disk at once; Unity keeps changes in memory until
            // PlayerPrefs.Save or the application quits.
            Write();
        }

        static void Write()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(All, Formatting.Indented));
        }

        static T Get<T>(string key, T defaultValue) { return All.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }

        public static float GetFloat(string key, float defaultValue = 0) { return Get(key, defaultValue); }

        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }

        public static void SetInt(string key, int value) { Set(key, value); }

        public static void SetFloat(string key, float value) { Set(key, value); }

        public static void SetString(string key, string value) { Set(key, value); }

        public static void DeleteAll()
        {
            All.Clear();
            Write();
        }

    }

    /// <summary>Newtonsoft.Json with Unity's contract: public and [SerializeField] fields, no properties.</summary>
    public static class JsonUtility
    {
        class FieldContract : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override List<System.Reflection.MemberInfo> GetSerializableMembers(Type objectType)
            {
                return Serialization.AllFields(objectType).Where(f => !f.IsStatic && Serialization.IsSerialized(f)).Cast<System.Reflection.MemberInfo>().ToList();
            }

            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldContract(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Culture = System.Globalization.CultureInfo.InvariantCulture,
        };

        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj, settings); }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            object target = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, target);
            return target;
        }

        public static void FromJsonOverwrite(string json, object target) { JsonConvert.PopulateObject(json, target, settings); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public static class Gizmos
    {
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute { }

    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    public class TextAreaAttribute : PropertyAttribute
    {
        public TextAreaAttribute() { }
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    public class RangeAttribute : PropertyAttribute
    {
        /// <summary>
        /// min and max are dropped, unlike Unity's RangeAttribute, which keeps them for the
        /// inspector slider.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    public class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}

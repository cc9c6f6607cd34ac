// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour, ScriptableObject), written from the game's callers. The player loop
// that drives it is StandIn.Player (Player.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        static int nextId;
        internal bool destroyed;
        internal float destroyAt = -1;
        readonly int id = ++nextId;

        public virtual string name { get; set; }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !this; }

        public override int GetHashCode() { return id; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object obj) { Destroy(obj, 0); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            obj.destroyAt = Time.time + t;
            Player.pendingDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object or its component here moves its whole root hierarchy to the kept
            // scene, while Unity only accepts root objects and logs a warning for any other.
            if (go != null) go.transform.root().gameObject.MoveToScene(Player.DontDestroyScene);
        }

        public static Object Instantiate(Object original) { return Player.Clone(original, null, null); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Player.Clone(original, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Player.Clone(original, null, null); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Player.Clone(original, position, rotation);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal Scene sceneValue;

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            tag = "Untagged";
            sceneValue = Player.SceneForNewObjects;
            Player.objects.Add(this);
            if (withTransform) AddComponent(typeof(Transform));
        }

        public string tag { get; set; }

        public Transform transform { get { return (Transform)components[0]; } }

        public GameObject gameObject { get { return this; } }

        public Scene scene { get { return sceneValue; } }

        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeSelfValue) return false;
                Transform parent = components.Count > 0 ? transform.parent : null;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        internal void MoveToScene(Scene s)
        {
            sceneValue = s;
            foreach (Transform child in transform.children) child.gameObject.MoveToScene(s);
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfValue) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            if (was != activeInHierarchy) Player.ActiveChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type) && components.Count > 0)
                return type.IsInstanceOfType(components[0]) ? components[0] : ((Transform)components[0]).BecomeRect();
            if (type.Namespace == "UnityEngine.UI" && !(components[0] is RectTransform)) ((Transform)components[0]).BecomeRect();
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectValue = this;
            Serialization.FillDefaults(c);
            components.Add(c);
            Player.Added(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        }

        public Component GetComponent(string type)
        {
            return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);
        }

        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            if (!includeInactive && !activeInHierarchy) return found.ToArray();
            found.AddRange(GetComponents<T>());
            foreach (Transform child in transform.children)
                found.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
            return found.ToArray();
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour && !c.destroyed)
                    received |= Messages.Send(c, methodName, value == null ? new object[0] : new[] { value });
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            // Matches the whole name only, while Unity also reads a name containing '/' as a path
            // down the hierarchy.
            return Player.objects.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, which keeps no tag list, unlike
            // Unity, which throws a UnityException.
            return Player.objects.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // An undefined tag likewise gives an empty array here where Unity throws.
            return Player.objects.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject gameObjectValue;

        public GameObject gameObject { get { return gameObjectValue; } }

        /// <summary>A component is named as its object.</summary>
        public override string name { get { return gameObjectValue.name; } set { gameObjectValue.name = value; } }

        public Transform transform { get { return gameObjectValue.transform; } }

        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (value == enabledValue) return;
                enabledValue = value;
                if (gameObject.activeInHierarchy && Player.Awoken(this)) Messages.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal object waitingFor;
        internal int yieldFrame;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Player.StartCoroutine(this, routine); }

        public void StopCoroutine(IEnumerator routine) { Player.StopCoroutines(c => c.owner == this && c.routine == routine); }

        public void StopCoroutine(Coroutine routine) { Player.StopCoroutines(c => c == routine); }

        public void Invoke(string methodName, float time) { Player.AddInvoke(this, methodName, time, -1); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { Player.AddInvoke(this, methodName, time, repeatRate); }

    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = type.Name;
            Serialization.FillDefaults(so);
            Messages.Send(so, "Awake");
            Messages.Send(so, "OnEnable");
            return so;
        }
    }

    /// <summary>Finds and calls the messages that the engine sends by name, private ones too.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

        static MethodInfo[] Candidates(Type type, string name)
        {
            if (!cache.TryGetValue((type, name), out MethodInfo[] found))
            {
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                    list.AddRange(t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && !m.IsGenericMethodDefinition));
                cache[(type, name)] = found = list.ToArray();
            }
            return found;
        }

        /// <summary>Calls the method if the object has it; an exception is logged as Unity does.</summary>
        internal static bool Send(object target, string name, params object[] args)
        {
            MethodInfo m = Candidates(target.GetType(), name).FirstOrDefault(c => c.GetParameters().Length == args.Length)
                ?? (args.Length > 0 ? Candidates(target.GetType(), name).FirstOrDefault(c => c.GetParameters().Length == 0) : null);
            if (m == null) return false;
            object[] pass = m.GetParameters().Length == 0 ? null : args.Select((a, i) => Convert(a, m.GetParameters()[i].ParameterType)).ToArray();
            object result = Call(target, m, pass);
            if (result is IEnumerator routine && target is MonoBehaviour mb && name != "GetEnumerator") mb.StartCoroutine(routine);
            return true;
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(m.IsStatic ? null : target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        static object Convert(object a, Type to)
        {
            if (a == null || to.IsInstanceOfType(a)) return a;
            if (to.IsEnum) return Enum.ToObject(to, a);
            return System.Convert.ChangeType(a, to, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}

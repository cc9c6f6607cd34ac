// Stand-in for the Unity player loop (not Unity API): the host drives it one Frame() at a time.
// It keeps the live objects, runs the lifecycle messages, coroutines, Invoke, physics contacts
// and destruction, and builds scenes from the host's scene table.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandIn
{
    public static class Player
    {
        public const float FrameStep = 1f / 30f;

        /// <summary>Where the log, sounds and the host's reports are written.</summary>
        public static TextWriter Out = Console.Out;

        /// <summary>The host's scene table: scene name to the code that builds it, in build order.</summary>
        public static readonly List<KeyValuePair<string, Action>> SceneTable = new List<KeyValuePair<string, Action>>();

        /// <summary>Runs after a scene's objects are built and before their Awake (the host's filler).</summary>
        public static Action<Scene> AfterBuild;

        /// <summary>Told of each scene loaded or unloaded.</summary>
        public static Action<string> SceneChanged;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<UnityEngine.Object> pendingDestroy = new List<UnityEngine.Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly HashSet<Behaviour> awoken = new HashSet<Behaviour>();
        static readonly HashSet<Behaviour> started = new HashSet<Behaviour>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pendingLoads = new List<(string, LoadSceneMode, AsyncOperation)>();
        static readonly List<(GameObject a, GameObject b, bool trigger)> contacts = new List<(GameObject, GameObject, bool)>();
        internal static readonly List<Scene> loaded = new List<Scene>();
        static int nextScene = 1;
        static Scene building;
        internal static Scene activeScene;
        static float fixedTime;
        static int frame;

        public static readonly Scene DontDestroyScene = new Scene(-1, "DontDestroyOnLoad", -1);

        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float at;
            public float rate;
        }

        internal static Scene SceneForNewObjects { get { return building.IsValid() ? building : activeScene; } }

        /// <summary>Clears every object, scene and timer: a new start of the game.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear(); pendingDestroy.Clear(); coroutines.Clear(); invokes.Clear();
            awoken.Clear(); started.Clear(); pendingLoads.Clear(); contacts.Clear(); loaded.Clear();
            building = default; activeScene = default; fixedTime = 0;
            Time.Reset();
            Input.Reset();
        }

        public static IEnumerable<GameObject> Objects { get { return objects.Where(o => !o.destroyed); } }

        public static IEnumerable<Component> AllComponents()
        {
            return objects.ToArray().Where(o => !o.destroyed).SelectMany(o => o.components.ToArray()).Where(c => !c.destroyed);
        }

        static IEnumerable<MonoBehaviour> Running()
        {
            return AllComponents().OfType<MonoBehaviour>().Where(b => b.enabledValue && b.gameObject.activeInHierarchy).ToArray();
        }

        internal static bool Awoken(Behaviour b) { return awoken.Contains(b); }

        internal static void Added(Component c)
        {
            if (building.IsValid() && c.gameObject.scene == building) return;
            if (c is Behaviour b && c.gameObject.activeInHierarchy) Wake(b);
        }

        static void Wake(Behaviour b)
        {
            if (b.destroyed) return;
            if (awoken.Add(b)) Messages.Send(b, "Awake");
            if (b.enabledValue && !b.destroyed) Messages.Send(b, "OnEnable");
        }

        static IEnumerable<GameObject> Hierarchy(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
                foreach (GameObject g in Hierarchy(child.gameObject)) yield return g;
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            foreach (GameObject g in Hierarchy(go).Where(g => g.activeInHierarchy == nowActive).ToArray())
            {
                foreach (Behaviour b in g.components.OfType<Behaviour>().ToArray())
                {
                    if (nowActive) { if (!(building.IsValid() && g.scene == building)) Wake(b); }
                    else
                    {
                        if (b.enabledValue && awoken.Contains(b)) Messages.Send(b, "OnDisable");
                        StopCoroutines(c => c.owner == b);
                    }
                }
            }
        }

        /// <summary>Sends a message to every active component that has it, as the engine does (OnApplicationPause).</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour b in Running()) Messages.Send(b, message, args);
        }

        /// <summary>The physics host reports that two objects touched; delivered in the next FixedUpdate.</summary>
        public static void Contact(GameObject a, GameObject b, bool trigger) { contacts.Add((a, b, trigger)); }

        /// <summary>One step of the player loop.</summary>
        public static void Frame()
        {
            WWW.Settle();
            Time.Advance(FrameStep);
            frame++;
            RunStarts();
            while (fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                fixedTime += Time.fixedDeltaTime;
                Time.inFixed = true;
                foreach (MonoBehaviour b in Running()) Messages.Send(b, "FixedUpdate");
                foreach (Rigidbody2D body in AllComponents().OfType<Rigidbody2D>().ToArray())
                    if (body.gameObject.activeInHierarchy) body.Step(Time.fixedDeltaTime);
                Time.inFixed = false;
                DeliverContacts();
            }
            DeliverContacts();
            foreach (MonoBehaviour b in Running()) if (started.Contains(b)) Messages.Send(b, "Update");
            ResumeCoroutines(false);
            foreach (Invocation i in invokes.Where(i => i.at <= Time.time).ToArray())
            {
                if (!i.owner) { invokes.Remove(i); continue; }
                if (i.rate >= 0) i.at += Math.Max(i.rate, FrameStep); else invokes.Remove(i);
                Messages.Send(i.owner, i.method);
            }
            foreach (MonoBehaviour b in Running()) if (started.Contains(b)) Messages.Send(b, "LateUpdate");
            ResumeCoroutines(true);
            foreach (UnityEngine.Object o in pendingDestroy.Where(o => o.destroyAt <= Time.time).ToArray()) DestroyNow(o);
            LoadPendingScenes();
            Input.EndFrame();
        }

        static void RunStarts()
        {
            for (bool any = true; any;)
            {
                any = false;
                foreach (MonoBehaviour b in Running())
                {
                    if (!awoken.Contains(b) || !started.Add(b)) continue;
                    any = true;
                    Messages.Send(b, "Start");
                }
            }
        }

        /// <summary>
        /// Only Enter messages exist here. Each report gives one Enter to each side and nothing
        /// follows it, unlike Unity's physics, which also sends Stay and Exit messages.
        /// </summary>
        static void DeliverContacts()
        {
            foreach (var (a, b, trigger) in contacts.ToArray())
            {
                contacts.Remove((a, b, trigger));
                if (!Touchable(a) || !Touchable(b)) continue;
                if (trigger)
                {
                    // A 3D trigger message goes out only if the other object has a Collider. The
                    // 2D one goes out only if it has a Collider2D.
                    SendContact(a, b, "OnTriggerEnter2D", b.GetComponent<Collider2D>(), "OnTriggerEnter", b.GetComponent<Collider>());
                    SendContact(b, a, "OnTriggerEnter2D", a.GetComponent<Collider2D>(), "OnTriggerEnter", a.GetComponent<Collider>());
                }
                else
                {
                    // Collisions are delivered as 2D only. No OnCollisionEnter is sent, even
                    // between objects with 3D colliders.
                    SendContact(a, b, "OnCollisionEnter2D", new Collision2D(b), null, null);
                    SendContact(b, a, "OnCollisionEnter2D", new Collision2D(a), null, null);
                }
            }
        }

        /// <summary>As in the engine, an inactive object or a switched-off collider touches nothing.</summary>
        static bool Touchable(GameObject g)
        {
            return g && g.activeInHierarchy && g.GetComponent<Collider>()?.enabled != false && g.GetComponent<Collider2D>()?.enabled != false;
        }

        static void SendContact(GameObject to, GameObject other, string message2D, object arg2D, string message3D, object arg3D)
        {
            foreach (MonoBehaviour b in to.components.OfType<MonoBehaviour>().Where(b => b.enabledValue).ToArray())
            {
                if (arg2D != null) Messages.Send(b, message2D, arg2D);
                if (message3D != null && arg3D != null) Messages.Send(b, message3D, arg3D);
            }
        }

        // ---- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(Predicate<Coroutine> which)
        {
            foreach (Coroutine c in coroutines.Where(c => which(c)).ToArray())
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    moved = false;
                    co.stack.Clear();
                }
                if (co.done) return;
                if (!moved)
                {
                    if (co.stack.Count > 0) co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; coroutines.Remove(co); return; }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitingFor = current is WaitForSeconds w ? new WaitUntilTime(Time.time + w.seconds) : current;
                co.yieldFrame = frame;
                return;
            }
        }

        class WaitUntilTime
        {
            public readonly float until;
            public WaitUntilTime(float until) { this.until = until; }
        }

        /// <summary>A yield other than WaitForEndOfFrame resumes in a later frame than the one it was made in.</summary>
        static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (co.waitingFor is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || co.yieldFrame == frame) return false;
            switch (co.waitingFor)
            {
                case WaitUntilTime t: return Time.time >= t.until;
                case WWW www: return www.isDone;
                case AsyncOperation op: return op.isDone;
                case Coroutine c: return c.done;
                default: return true;
            }
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (!co.owner) { StopCoroutines(c => c == co); continue; }
                if (Ready(co, endOfFrame)) Step(co);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + time, rate = rate });
        }

        // ---- destruction

        internal static void DestroyNow(UnityEngine.Object o)
        {
            pendingDestroy.Remove(o);
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.Skip(1).ToArray()) DestroyNow(c);
                go.destroyed = go.transform.destroyed = true;
                Transform parent = go.transform.parentValue;
                if (parent != null) parent.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (o is Component c)
            {
                // Destroying a Transform here destroys its whole object. Unity refuses to destroy
                // a Transform with an error and leaves the object alive.
                if (c is Transform && !c.gameObject.destroyed) { DestroyNow(c.gameObject); return; }
                if (c is Behaviour b && awoken.Contains(b))
                {
                    if (b.enabledValue && b.gameObject.activeInHierarchy) Messages.Send(b, "OnDisable");
                    Messages.Send(b, "OnDestroy");
                }
                c.destroyed = true;
                if (c is Behaviour b2) { awoken.Remove(b2); started.Remove(b2); }
                if (c is MonoBehaviour mb) { StopCoroutines(x => x.owner == mb); invokes.RemoveAll(i => i.owner == mb); }
                if (!(c is Transform)) c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }

        // ---- scenes

        internal static int BuildIndex(string name)
        {
            return SceneTable.FindIndex(e => string.Equals(e.Key, name, StringComparison.OrdinalIgnoreCase));
        }

        internal static AsyncOperation RequestLoad(string name, LoadSceneMode mode)
        {
            if (BuildIndex(name) < 0)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            pendingLoads.Add((name, mode, op));
            return op;
        }

        /// <summary>Carries out the scene loads asked for; the host calls it once before the first frame.</summary>
        public static void LoadPendingScenes()
        {
            // Every load, async or not, finishes in this call at the end of the frame it was asked
            // in. An AsyncOperation therefore never shows progress between 0 and 1.
            while (pendingLoads.Count > 0)
            {
                var (name, mode, op) = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                if (mode == LoadSceneMode.Single)
                {
                    foreach (GameObject go in objects.Where(g => g.transform.parentValue == null && g.scene != DontDestroyScene).ToArray())
                        DestroyNow(go);
                    foreach (Scene s in loaded.ToArray()) { loaded.Remove(s); SceneChanged?.Invoke("unloaded " + s.name); }
                }
                Build(name, mode);
                op.isDone = true;
                op.progress = 1;
            }
        }

        static void Build(string name, LoadSceneMode mode)
        {
            int index = BuildIndex(name);
            var scene = new Scene(nextScene++, SceneTable[index].Key, index);
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single || !activeScene.IsValid()) activeScene = scene;
            building = scene;
            int first = objects.Count;
            try
            {
                SceneTable[index].Value();
                AfterBuild?.Invoke(scene);
            }
            finally
            {
                building = default;
            }
            SceneChanged?.Invoke("loaded " + scene.name);
            foreach (GameObject go in objects.Skip(first).Where(g => g.scene == scene).ToArray())
                if (go.activeInHierarchy)
                    foreach (Behaviour b in go.components.OfType<Behaviour>().ToArray()) Wake(b);
        }

        internal static bool Unload(string name)
        {
            Scene scene = loaded.FirstOrDefault(s => string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase));
            if (!scene.IsValid()) return false;
            // Unloading is done at once, not as an asynchronous operation, and the result tells
            // whether a loaded scene had that name.
            foreach (GameObject go in objects.Where(g => g.scene == scene && g.transform.parentValue == null).ToArray()) DestroyNow(go);
            loaded.Remove(scene);
            if (activeScene == scene) activeScene = loaded.FirstOrDefault();
            SceneChanged?.Invoke("unloaded " + scene.name);
            return true;
        }

        // ---- Instantiate

        internal static UnityEngine.Object Clone(UnityEngine.Object original, Vector3? position, Quaternion? rotation)
        {
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                Serialization.Copy(so, copy, new Dictionary<UnityEngine.Object, UnityEngine.Object>());
                copy.name = so.name + "(Clone)";
                return copy;
            }
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = (UnityEngine.Object)Activator.CreateInstance(original.GetType(), true);
                Serialization.Copy(original, copy, new Dictionary<UnityEngine.Object, UnityEngine.Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<UnityEngine.Object, UnityEngine.Object>();
            GameObject clone = CloneTree(source, map, SceneForNewObjects);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component from && !(from is Transform))
                {
                    Serialization.Copy(from, pair.Value, map);
                    if (from is Behaviour b) ((Behaviour)pair.Value).enabledValue = b.enabledValue;
                }
            clone.name = source.name + "(Clone)";
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            if (!(building.IsValid() && clone.scene == building) && clone.activeInHierarchy)
                foreach (GameObject g in Hierarchy(clone).Where(g => g.activeInHierarchy).ToArray())
                    foreach (Behaviour b in g.components.OfType<Behaviour>().ToArray()) Wake(b);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<UnityEngine.Object, UnityEngine.Object> map, Scene into)
        {
            var go = new GameObject(source.name, false) { tag = source.tag };
            go.sceneValue = into;
            go.activeSelfValue = source.activeSelfValue;
            map[source] = go;
            var t = (Transform)Activator.CreateInstance(source.transform.GetType(), true);
            t.gameObjectValue = go;
            go.components.Add(t);
            Serialization.CopyTransform(source.transform, t);
            map[source.transform] = t;
            foreach (Component c in source.components.Skip(1).Where(c => !c.destroyed))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObjectValue = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childClone = CloneTree(child.gameObject, map, into);
                childClone.transform.parentValue = t;
                t.children.Add(childClone.transform);
            }
            return go;
        }
    }
}

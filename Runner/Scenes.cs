// The scene table: the scenes that the game loads, each with the project's components on their
// objects and only what a scene holds that a job needs (one file a group of scenes:
// Scenes.*.cs). The filler gives every serialized reference still unassigned a blank placeholder
// of its type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Runner
{
    public static partial class Scenes
    {
        /// <summary>
        /// Clears the table first, so a second call starts over instead of adding entries twice.
        /// Sets Fill as the after-build step so every built scene gets placeholders. Entries are
        /// kept in the order they are added here.
        /// </summary>
        public static void Register(string server)
        {
            Player.SceneTable.Clear();
            Player.AfterBuild = Fill;
            Add("DisclaimerCheck", () => On<DisclaimerCheck>(Obj("DisclaimerCheck")));
            Add("ChooseLanguage", ChooseLanguageScene);
            Add("SplashScreen", SplashScene);
            StartupScenes(server);
            ScreenScenes(server);
            ExerciseScenes();
            CollaborativeScenes(server);
            MiniGameScenes();
            MiniGame45Scenes();
            ComponentScenes(server);
        }

        /// <summary>
        /// The table is a list of pairs, so a name added twice is kept twice rather than rejected.
        /// </summary>
        static void Add(string name, Action build) { Player.SceneTable.Add(new KeyValuePair<string, Action>(name, build)); }

        // ---- building blocks

        static GameObject Obj(string name, GameObject parent = null, bool active = true)
        {
            var go = new GameObject(name);
            // Passing worldPositionStays as false keeps the new object at its parent's local
            // origin instead of its world position.
            if (parent != null) go.transform.SetParent(parent.transform, false);
            go.SetActive(active);
            return go;
        }

        static T On<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

        static RectTransform Rect(string name, GameObject parent, bool active = true)
        {
            // Adding a RectTransform replaces the plain Transform that every new GameObject has.
            return On<RectTransform>(Obj(name, parent, active));
        }

        static Text Label(string name, GameObject parent, string text = "", bool active = true)
        {
            Text t = On<Text>(Obj(name, parent, active));
            t.text = text;
            return t;
        }

        // ---- the scenes

        static void ChooseLanguageScene()
        {
            GameObject canvas = Obj("Canvas");
            On<ChooseLanguage>(Obj("ChooseLanguage", canvas));
            // The pop-up sits 720 units below the canvas centre, like the PopUp object added last.
            GameObject popUp = Rect("Disclaimer", canvas).gameObject;
            popUp.transform.localPosition = new Vector3(0, -720, 0);
            Disclaimer disclaimer = On<Disclaimer>(popUp);
            disclaimer.disclaimerRect = On<ScrollRect>(Obj("Scroll", popUp));
            disclaimer.spanishPages = new[] { Page("PaginaES1", popUp), Page("PaginaES2", popUp) };
            disclaimer.portuguesePages = new[] { Page("PaginaPT1", popUp), Page("PaginaPT2", popUp), Page("PaginaPT3", popUp) };
            disclaimer.accept = Label("Accept", popUp);
            Rect("PopUp", canvas).localPosition = new Vector3(0, -720, 0);
        }

        static RectTransform Page(string name, GameObject parent)
        {
            // Pages start inactive, and each shows its own name as its text.
            return Label(name, parent, name, false).rectTransform;
        }

        static void SplashScene()
        {
            GameObject splash = Obj("Splash");
            SplashController controller = On<SplashController>(splash);
            // The splash hands over to the intro video scene that StartupScenes registers.
            controller.nextScene = "VideoTestAndroid";
            controller.duration = 1;
            LocalizationSplashScreen localization = On<LocalizationSplashScreen>(splash);
            localization.splashES = Obj("SplashES", splash, false);
            localization.splashPOR = Obj("SplashPOR", splash, false);
        }

        // ---- the filler

        static bool IsProject(Type t) { return t.Assembly == typeof(PersistentData).Assembly; }

        /// <summary>Fills the unassigned references of the project's components in the scene being built.</summary>
        static void Fill(Scene scene)
        {
            // Seeds the queue with every project component on the objects of the built scene.
            // Placeholders that are themselves project components join the queue, so their own
            // references are filled in turn.
            var queue = new Queue<Component>(Player.Objects.Where(g => g.scene == scene)
                .SelectMany(g => g.GetComponents<Component>()).Where(c => IsProject(c.GetType())));
            while (queue.Count > 0)
            {
                Component c = queue.Dequeue();
                // Casting to Object uses Unity's truth test, so a destroyed reference counts as
                // unassigned just like null. Fields whose type is not an Object are left alone.
                foreach (FieldInfo f in Serialization.AllFields(c.GetType()).Where(Serialization.IsSerialized))
                    if (typeof(Object).IsAssignableFrom(f.FieldType) && !(Object)f.GetValue(c))
                        f.SetValue(c, Placeholder(f.FieldType, f.Name, c.gameObject, queue));
            }
        }

        static Object Placeholder(Type type, string name, GameObject owner, Queue<Component> queue)
        {
            // The owner is null when this is called for an asset, which makes the placeholder a
            // root object.
            if (type == typeof(GameObject)) return Obj(name, owner);
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = Obj(name, owner);
                Component c = go.AddComponent(type);
                if (IsProject(type)) queue.Enqueue(c);
                // The clip and sprite carry the field's name, so View prints that name instead of
                // none.
                if (c is AudioSource source) source.clip = new AudioClip { name = name };
                // The rect covers the whole 8 by 8 texture, with its pivot at the bottom-left
                // corner.
                if (c is Image image) image.sprite = Sprite.Create(new Texture2D(8, 8) { name = name }, new UnityEngine.Rect(0, 0, 8, 8), Vector2.zero);
                return c;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject asset = ScriptableObject.CreateInstance(type);
                asset.name = name;
                // An empty path starts the names at the asset's own fields, e.g.
                // exerciseList[0].contex.spanish.
                FillAsset(asset, "");
                return asset;
            }
            // Passing true lets a non-public parameterless constructor be used.
            var blank = (Object)Activator.CreateInstance(type, true);
            blank.name = name;
            return blank;
        }

        /// <summary>An asset's strings name their own path (exerciseList[3].context.spanish); its clips and sprites are blanks so named,
        /// and the null entries of its arrays and lists are made.</summary>
        static void FillAsset(object target, string path)
        {
            // Every serialized field is written back, so the strings, lists and nested classes
            // that FillValue replaces take effect.
            foreach (FieldInfo f in Serialization.AllFields(target.GetType()).Where(Serialization.IsSerialized))
                f.SetValue(target, FillValue(f.GetValue(target), f.FieldType, path + f.Name));
        }

        static object FillValue(object value, Type type, string path)
        {
            // A string that already has text is kept; a null or empty one becomes its path.
            if (type == typeof(string)) return string.IsNullOrEmpty((string)value) ? path : value;
            if (typeof(Object).IsAssignableFrom(type))
                return (Object)value ? value : Placeholder(type, path, null, new Queue<Component>());
            // Only the entries already present are walked. A list built as new
            // List<ExerciseAudio>(30) has capacity 30 but Count 0, so nothing is added to it.
            if (value is IList list)
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                // Entries are set back by index, so newly made or renamed values replace the old
                // ones; element 3 of exerciseList gets the path exerciseList[3].
                for (int i = 0; i < list.Count; i++) list[i] = FillValue(list[i], element, path + "[" + i + "]");
                return list;
            }
            // A null [Serializable] class entry is made with its parameterless constructor. Its
            // fields are then filled with paths that follow a dot, e.g. exerciseList[3].contex.
            if (type.IsClass && !type.IsArray && type.GetCustomAttribute<SerializableAttribute>() != null)
            {
                value = value ?? Activator.CreateInstance(type); // as Unity's serializer, never a null entry
                FillAsset(value, path + ".");
            }
            return value;
        }
    }
}

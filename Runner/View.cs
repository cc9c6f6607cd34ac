// The screen as text: the active objects (where they stand, turned and sized) with their texts,
// sprites and texture offsets, animations, buttons and sliders, and a component's serialized fields
// as the inspector shows them.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

namespace Runner
{
    public static class View
    {
        /// <summary>
        /// A null root shows every top-level object in Player.Objects, in the order they appear
        /// there.
        /// </summary>
        public static void Show(GameObject root)
        {
            var roots = root != null ? new[] { root } : Player.Objects.Where(g => g.transform.parent == null).ToArray();
            foreach (GameObject g in roots) Show(g, 0);
        }

        static void Show(GameObject g, int depth)
        {
            // Returning here also skips the whole subtree, since children are shown only further
            // below.
            if (!g.activeInHierarchy) return;
            string line = new string(' ', depth * 2) + g.name;
            // Position, rotation and size are printed only when they differ from their defaults;
            // 100 by 100 is the size of a new RectTransform.
            if (g.transform.localPosition != Vector3.zero) line += " at " + g.transform.localPosition;
            if (g.transform.localRotation != Quaternion.identity) line += " turned " + g.transform.localRotation.eulerAngles;
            if (g.transform is RectTransform rect && rect.sizeDelta != new Vector2(100, 100)) line += " size " + rect.sizeDelta;
            // Each recognised component adds one bracket, and any other component adds nothing.
            foreach (Component c in g.GetComponents<Component>())
            {
                switch (c)
                {
                    case Text t: line += " [text \"" + t.text + "\"]"; break;
                    // Fill is printed only when the image is not full, e.g. fill 0.5.
                    case Image i: line += " [image " + (i.sprite == null ? "none" : i.sprite.name) + (i.fillAmount != 1 ? ", fill " + i.fillAmount : "") + "]"; break;
                    case SpriteRenderer s:
                        Vector2 offset = s.material.mainTextureOffset;
                        // Offsets print with two decimals, e.g. 0.5 as 0.50. Alpha is printed only
                        // when it is below 1.
                        line += " [sprite " + (s.sprite == null ? "none" : s.sprite.name) + (offset == Vector2.zero ? "" : ", offset " + offset.x.ToString("0.00") + " " + offset.y.ToString("0.00"))
                            + (s.color.a < 1 ? ", alpha " + s.color.a : "") + "]";
                        break;
                    case Animator a when a.state != null: line += " [animation " + a.state + "]"; break;
                    case Slider s: line += " [slider " + s.value + "]"; break;
                    case Button b: line += b.interactable ? " [button]" : " [button, off]"; break;
                    case InputField f: line += " [input \"" + f.text + "\"]"; break;
                }
            }
            Player.Out.WriteLine("show: " + line);
            // Children follow their parent at one more level of indent.
            foreach (Transform child in g.transform) Show(child.gameObject, depth + 1);
        }

        /// <summary>The component's serialized fields; for a type with static fields and no instance, those.</summary>
        public static void Inspect(string spec)
        {
            // The text before '#' is matched against type names in the project's assembly, and the
            // first match wins.
            Type type = typeof(PersistentData).Assembly.GetTypes().FirstOrDefault(t => t.Name == spec.Split('#')[0]);
            // A type that is found but has no live component is shown through its static fields,
            // both public and non-public, read with a null target.
            if (type != null && !Player.AllComponents().Any(c => c.GetType() == type))
            {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    Player.Out.WriteLine("field: " + f.Name + " = " + Describe(f.GetValue(null)));
                return;
            }
            // Otherwise the whole spec goes to Host.FindComponent.
            Component target = Host.FindComponent(spec);
            foreach (FieldInfo f in Serialization.AllFields(target.GetType()).Where(Serialization.IsSerialized))
                Player.Out.WriteLine("field: " + f.Name + " = " + Describe(f.GetValue(target)));
        }

        static string Describe(object v)
        {
            switch (v)
            {
                case null: return "null";
                // Unity's truth test prints a destroyed object as null.
                case UnityEngine.Object o: return o ? o.name : "null";
                // Strings are matched before IEnumerable, which they also implement, so they print
                // quoted rather than as a list of characters.
                case string s: return "\"" + s + "\"";
                case IEnumerable e: return "[" + string.Join(", ", e.Cast<object>().Select(Describe)) + "]";
                // Serializable classes recurse field by field into braces, e.g. {portuguese =
                // null, spanish = null}.
                case object o when o.GetType().IsClass && o.GetType().GetCustomAttribute<SerializableAttribute>() != null:
                    return "{" + string.Join(", ", Serialization.AllFields(o.GetType()).Where(Serialization.IsSerialized).Select(f => f.Name + " = " + Describe(f.GetValue(o)))) + "}";
                default: return v.ToString();
            }
        }
    }
}

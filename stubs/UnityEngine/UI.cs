// Stand-in for Unity's UI module (UnityEngine.UI), written from the game's callers: each part
// keeps what the scripts set, and the host's `show` prints it. No layout or drawing.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public Material material { get; set; } = new Material();
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1;

        /// <summary>Sizes the image to its sprite.</summary>
        public void SetNativeSize()
        {
            if (sprite != null && rectTransform != null) rectTransform.sizeDelta = sprite.rect.size;
        }
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable { }

    public class Slider : Selectable
    {
        public float value { get; set; }
    }

    public class InputField : Selectable
    {
        string current = "";

        public Text textComponent;

        /// <summary>What was typed; the text component shows it.</summary>
        public string text
        {
            get { return current; }
            set
            {
                current = value ?? "";
                if (textComponent != null) textComponent.text = current;
            }
        }
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content;
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
        }

        public List<OptionData> options = new List<OptionData>();
    }
}

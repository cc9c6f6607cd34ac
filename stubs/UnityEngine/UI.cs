// Stand-in for Unity's UI module (UnityEngine.UI), written from the game's callers: each part
// keeps what the scripts set, and the host's `show` prints it. No layout or drawing.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public Material material { get; set; } = new Material();
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
    }

    public enum ImageType { Simple, Sliced, Tiled, Filled }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get { return sprite; } set { sprite = value; } }
        public float fillAmount { get; set; } = 1;
        public bool preserveAspect { get; set; }

        /// <summary>Sizes the image to its sprite.</summary>
        public void SetNativeSize()
        {
            if (sprite != null && rectTransform != null) rectTransform.sizeDelta = sprite.rect.size;
        }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable { }

    public class Slider : Selectable
    {
        float current;

        public float minValue { get; set; }
        public float maxValue { get; set; } = 1;
        public float value { get { return current; } set { current = Mathf.Clamp(value, minValue, maxValue); } }
        public float normalizedValue { get { return maxValue == minValue ? 0 : (current - minValue) / (maxValue - minValue); } }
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
        public float verticalNormalizedPosition { get; set; } = 1;
        public float horizontalNormalizedPosition { get; set; }
        public Vector2 normalizedPosition { get; set; }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;

            public OptionData(string text) { this.text = text; }
        }

        public List<OptionData> options = new List<OptionData>();
        public int value { get; set; }
        public Text captionText;
    }
}

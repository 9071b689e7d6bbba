// Stands in for the Unity engine: its UI components (UnityEngine.UI).

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    public class Selectable : Behaviour
    {
        /// <summary>
        /// A plain field here: setting it changes no visual state, unlike Unity's property.
        /// </summary>
        public bool interactable = true;
        public SpriteState spriteState { get; set; }
    }

    public class Button : Selectable { }
}

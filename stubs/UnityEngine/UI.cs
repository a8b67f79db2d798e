// Stand-in for the game engine's UI components, written for this project: plain holders of the values the
// scripts set (text, colour, toggles, alpha), with no drawing.
namespace UnityEngine
{
    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }
}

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

    public class Image : Graphic { }

    public class Toggle : Behaviour
    {
        public bool isOn;
    }

    public class Button : Behaviour { }

    public class LayoutGroup : Behaviour { }

    public static class LayoutRebuilder
    {
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}

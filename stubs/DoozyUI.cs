// Stands in for the DoozyUI menu asset. A plain stand-in written for this project from its callers:
// named UI elements shown / hidden by activating their GameObjects.
using UnityEngine;

namespace DoozyUI
{
    public class UIElement : MonoBehaviour
    {
        public string elementName;
        public string elementCategory;
        public void Hide(bool instantAction) => gameObject.SetActive(false);
    }

    public static class UIManager
    {
        public static void ShowUiElement(string name, string category) => SetActive(name, category, true);
        public static void HideUiElement(string name, string category) => SetActive(name, category, false);

        // Scene loading is the engine's; the stand-in only reports the event.
        public static void SendGameEvent(string e) => Debug.Log("game event " + e);

        private static void SetActive(string name, string category, bool active)
        {
            foreach (UIElement el in Resources.FindObjectsOfTypeAll<UIElement>())
                if (el != null && el.elementName == name && el.elementCategory == category)
                    el.gameObject.SetActive(active);
        }
    }
}

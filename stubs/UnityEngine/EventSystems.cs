// Stand-in for the game engine's event system, written for this project: pointer data, the handler
// interfaces, and a raycast that finds the active Images and Texts whose rect holds a screen point.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public Vector2 position;

        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance;
    }

    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            Camera cam = Camera.main;
            // Every enabled Graphic with a RectTransform is a hit, with no raycastTarget check,
            // and results are sorted by distance from the camera, whereas the engine's
            // GraphicRaycaster orders hits by depth.
            foreach (Graphic g in EngineHost.SceneComponents<Graphic>(false).Where(g => g.enabled && g.transform is RectTransform))
            {
                RectTransform rect = (RectTransform)g.transform;
                if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, eventData.position, cam, out Vector2 p)) continue;
                if (Mathf.Abs(p.x) > rect.sizeDelta.x / 2 || Mathf.Abs(p.y) > rect.sizeDelta.y / 2) continue;
                raycastResults.Add(new RaycastResult { gameObject = g.gameObject, distance = Vector3.Distance(cam.transform.position, rect.position) });
            }
            raycastResults.Sort((a, b) => a.distance.CompareTo(b.distance));
        }
    }
}

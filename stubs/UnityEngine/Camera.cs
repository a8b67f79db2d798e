// Stand-in for the game engine's Camera, written for this project: a perspective camera looking along its
// forward axis (+z), with the conversions between world, viewport and screen points that the scripts call.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        public static Camera main => allCameras.FirstOrDefault();
        public static Camera[] allCameras => EngineHost.SceneComponents<Camera>(false).Where(c => c.enabled).ToArray();

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        float Tan => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
        float Aspect => (float)pixelWidth / pixelHeight;

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(0.5f + v.x / (v.z * Tan * Aspect) / 2, 0.5f + v.y / (v.z * Tan) / 2, v.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        /// <summary>The direction from the camera through a screen point, at one unit of depth.</summary>
        internal Vector3 ScreenDirection(Vector2 s)
        {
            return transform.rotation * new Vector3((s.x / pixelWidth - 0.5f) * 2 * Tan * Aspect, (s.y / pixelHeight - 0.5f) * 2 * Tan, 1);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s) => transform.position + ScreenDirection(s) * s.z;
    }

    public static class RectTransformUtility
    {
        /// <summary>Meets the camera ray through the screen point with the rect's plane.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 dir = cam.ScreenDirection(screenPoint), normal = rect.forward;
            float denom = Vector3.Dot(dir, normal);
            if (Math.Abs(denom) < 1e-6f) return false;
            float t = Vector3.Dot(rect.position - cam.transform.position, normal) / denom;
            localPoint = rect.InverseTransformPoint(cam.transform.position + dir * t);
            return true;
        }
    }
}

// Stand-in for Unity's UnityEngine.RectTransform and RectTransformUtility: a Transform whose anchored position is its local x/y, written for this game's scripts.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get { var p = localPosition; return new Vector2(p.x, p.y); }
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public static class RectTransformUtility
    {
        // No camera: an overlay canvas, whose world units are screen pixels. A camera: the screen ray meets the rect's plane.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            if (cam != null)
            {
                Ray ray = cam.ScreenPointToRay(screenPoint);
                float denom = Vector3.Dot(ray.direction, rect.forward);
                if (Mathf.Abs(denom) < 1e-6f) return false;
                float t = Vector3.Dot(rect.position - ray.origin, rect.forward) / denom;
                if (t < 0) return false;
                world = ray.origin + ray.direction * t;
            }
            Vector3 local = rect.InverseTransformPoint(world);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }
    }
}

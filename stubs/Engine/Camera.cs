// Stand-in for Unity's Camera and Screen: a perspective camera that only casts rays (nothing is drawn), written for this game's scripts.
using System;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f;
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>()) if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        // Screen pixels from the bottom left; the ray starts on the near plane.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float h = MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            var local = new Vector3((2 * pos.x / Screen.width - 1) * h * aspect, (2 * pos.y / Screen.height - 1) * h, 1);
            Vector3 dir = transform.rotation * local;
            return new Ray(transform.position + dir * nearClipPlane, dir);
        }

        public bool RenderToCubemap(Cubemap cubemap) => true;
    }
}

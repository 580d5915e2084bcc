// Stand-in for the Unity 4 engine (UnityEngine): cameras, colliders, renderers, physics, gizmos.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 1f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f, farClipPlane = 1000f;
        public float depth;
        public int cullingMask = -1;
        public Color backgroundColor = Color.black;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Rect rect = new Rect(0, 0, 1, 1);

        public static Camera main
        {
            get { return Engine.AllGameObjects(false).Where(g => g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); }
        }
        /// <summary>
        /// Same as main here; Unity's current is the camera now rendering, and null outside
        /// rendering.
        /// </summary>
        public static Camera current { get { return main; } }
        public static Camera[] allCameras { get { return (Camera[])FindObjectsOfType(typeof(Camera)); } }

        public Rect pixelRect
        {
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
            set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        }
        public float pixelWidth { get { return pixelRect.width; } }
        public float pixelHeight { get { return pixelRect.height; } }
        public float aspect { get { return pixelHeight == 0 ? 1f : pixelWidth / pixelHeight; } }

        float HalfHeight(float distance)
        {
            return orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
        }

        /// <summary>A camera sees from its position and rotation; its scale plays no part.</summary>
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = HalfHeight(local.z);
            if (h == 0) h = 1e-6f;
            return new Vector3((local.x / (h * aspect) + 1f) / 2f, (local.y / h + 1f) / 2f, local.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = HalfHeight(v.z);
            return transform.position + transform.rotation * new Vector3((v.x * 2f - 1f) * h * aspect, (v.y * 2f - 1f) * h, v.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            Rect r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
        public Vector3 ScreenToViewportPoint(Vector3 s)
        {
            Rect r = pixelRect;
            return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z);
        }
        public Vector3 ViewportToScreenPoint(Vector3 v)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }
        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane));
            Vector3 far = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane + 1f));
            return new Ray(near, far - near);
        }
        /// <summary>
        /// Draws nothing, where Unity renders the camera's view.
        /// </summary>
        public void Render() { }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        public bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Physics.RaycastCollider(this, ray, out hit, distance); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
                return b;
            }
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material { get; set; }
        public Material sharedMaterial { get { return material; } set { material = value; } }
        /// <summary>
        /// A zero-size box at the position; Unity gives the world bounds of what the renderer
        /// draws.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }
    public class MeshRenderer : Renderer { }

    public static class Physics
    {
        /// <summary>Hits the nearest active collider whose world bounds the ray enters.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
        {
            hit = new RaycastHit();
            bool any = false;
            foreach (Collider c in Engine.AllObjects(typeof(Collider), false).Cast<Collider>())
            {
                RaycastHit h;
                // Overloads without a mask pass -1 here, so every layer is tested; Unity's default
                // mask leaves out the Ignore Raycast layer.
                if (!c.enabled || ((1 << c.gameObject.layer) & layerMask) == 0) continue;
                if (RaycastCollider(c, ray, out h, distance) && (!any || h.distance < hit.distance)) { hit = h; any = true; }
            }
            return any;
        }
        public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray, out hit, distance, -1); }
        public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, float.PositiveInfinity, -1); }

        internal static bool RaycastCollider(Collider c, Ray ray, out RaycastHit hit, float distance)
        {
            hit = new RaycastHit();
            Bounds b = c.bounds;
            // Tests the world bounds box only, not the collider's shape, and tmin starts at 0, so
            // a ray that starts inside a box hits it at distance 0; Unity does not hit a collider
            // the ray starts inside.
            float tmin = 0f, tmax = distance;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i], lo = b.min[i], hi = b.max[i];
                if (Math.Abs(d) < 1e-9f) { if (o < lo || o > hi) return false; continue; }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            hit.collider = c; hit.distance = tmin; hit.point = ray.GetPoint(tmin);
            return true;
        }
    }

    /// <summary>Gizmos are drawn in the editor only: the stand-in draws nothing.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Plays nothing and always returns true; Unity returns false when there is no clip to
        /// play.
        /// </summary>
        public bool Play() { isPlaying = true; return true; }
        public void Stop() { isPlaying = false; }
    }
}

namespace UnityEngine
{
    /// <summary>A line through points; the screen shows how many and where it starts and ends.</summary>
    public class LineRenderer : Renderer, IRendered
    {
        Vector3[] points = new Vector3[0];
        public bool useWorldSpace = true;
        public float startWidth { get; private set; }
        public void SetVertexCount(int count) { System.Array.Resize(ref points, count); }
        public void SetPosition(int index, Vector3 position) { points[index] = position; }
        /// <summary>
        /// The end width is dropped; Unity tapers the line to it.
        /// </summary>
        public void SetWidth(float start, float end) { startWidth = start; }
        string IRendered.Shown
        {
            get
            {
                if (points.Length == 0) return null;
                Vector3 first = points[0], last = points[points.Length - 1];
                return string.Format("line:{0} points ({1:F1}, {2:F1})..({3:F1}, {4:F1})", points.Length, first.x, first.y, last.x, last.y);
            }
        }
    }
}

// Stand-in for Unity's rendering types: Camera (orthographic projection), Canvas, CanvasGroup, renderers, materials, Gizmos, RectTransformUtility.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Camera.main falls back to the first enabled camera when none is tagged "MainCamera", unlike
    /// Unity, which gives null in that case.
    /// </summary>
    public class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();
        public Camera() { cameras.Add(this); }

        /// <summary>
        /// Cameras start orthographic in this stub, while a new Unity camera starts with a
        /// perspective projection.
        /// </summary>
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public int cullingMask = -1;
        public float depth;
        public float nearClipPlane = 0.3f;

        /// The first enabled live camera tagged "MainCamera", else the first enabled live camera.
        public static Camera main
        {
            get
            {
                cameras.RemoveAll(c => c.destroyed);
                Camera first = null;
                foreach (var c in cameras)
                {
                    if (c.go == null || !c.go.Live || !c.enabled) continue;
                    if (c.go.tag == "MainCamera") return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }

        public int pixelWidth { get { return Mathf.RoundToInt(Screen.width * rect.width); } }
        public int pixelHeight { get { return Mathf.RoundToInt(Screen.height * rect.height); } }
        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); } }
        public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } }

        /// <summary>
        /// The mapping is always orthographic, whatever orthographic holds, unlike Unity, which
        /// projects in perspective when it is false.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Rect pr = pixelRect;
            float nx = pr.width == 0f ? 0f : (p.x - pr.x) / pr.width * 2f - 1f;
            float ny = pr.height == 0f ? 0f : (p.y - pr.y) / pr.height * 2f - 1f;
            var local = new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, p.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Rect pr = pixelRect;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            float hw = orthographicSize * aspect, hh = orthographicSize;
            float sx = pr.x + (hw == 0f ? 0f : (local.x / hw + 1f) * 0.5f * pr.width);
            float sy = pr.y + (hh == 0f ? 0f : (local.y / hh + 1f) * 0.5f * pr.height);
            return new Vector3(sx, sy, local.z);
        }
        /// A ray from the screen point on the near plane along the camera's forward.
        public Ray ScreenPointToRay(Vector3 p)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward);
        }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public RenderMode renderMode;
        public int sortingOrder;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader in this stub, unlike Unity, which gives null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Shader shader;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(Shader shader) { this.shader = shader; name = shader == null ? "Material" : shader.name; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            foreach (var p in source.floats) floats[p.Key] = p.Value;
            foreach (var p in source.colors) colors[p.Key] = p.Value;
            foreach (var p in source.textures) textures[p.Key] = p.Value;
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public bool HasProperty(string name)
        {
            // "_Color" and "_MainTex" always count as present here, whatever the shader is, while
            // Unity answers from the material's shader.
            return name == "_Color" || name == "_MainTex" || floats.ContainsKey(name) || colors.ContainsKey(name) || textures.ContainsKey(name);
        }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out var v) ? v : 0f; }
        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) { return colors.TryGetValue(name, out var v) ? v : Color.white; }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) { return textures.TryGetValue(name, out var v) ? v : null; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        Material[] mats = new Material[0];
        [NonSerialized] bool instanced;

        /// Like Unity, the first read of material(s) gives this renderer its own copies (a new one if it had none).
        void Instance()
        {
            if (instanced) return;
            mats = mats.Length == 0 ? new[] { new Material((Shader)null) } : mats.Select(m => m == null ? null : new Material(m)).ToArray();
            instanced = true;
        }
        public Material material
        {
            get { Instance(); return mats[0]; }
            set { if (mats.Length == 0) mats = new Material[1]; else mats = (Material[])mats.Clone(); mats[0] = value; instanced = true; }
        }
        public Material[] materials
        {
            get { Instance(); return (Material[])mats.Clone(); }
            set { mats = value == null ? new Material[0] : (Material[])value.Clone(); instanced = true; }
        }
        public Material sharedMaterial
        {
            get { return mats.Length == 0 ? null : mats[0]; }
            set { if (mats.Length == 0) mats = new Material[1]; else mats = (Material[])mats.Clone(); mats[0] = value; instanced = false; }
        }
        public Material[] sharedMaterials
        {
            get { return (Material[])mats.Clone(); }
            set { mats = value == null ? new Material[0] : (Material[])value.Clone(); instanced = false; }
        }
        /// <summary>
        /// The base renderer gives a zero-size box at the transform's position rather than bounds
        /// computed from its geometry, as Unity does for a mesh.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        /// A flat box of the given size times the lossy scale, around the transform's position.
        internal static Bounds FlatBounds(Transform t, Vector2 size)
        {
            Vector3 s = t.lossyScale;
            return new Bounds(t.position, new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0f));
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        Vector2 size0;
        bool sizeSet;

        /// The sprite's size in world units unless a size was set (sliced/tiled sprites).
        public Vector2 size
        {
            get { return sizeSet ? size0 : sprite == null ? Vector2.zero : (Vector2)sprite.bounds.size; }
            set { size0 = value; sizeSet = true; }
        }
        public override Bounds bounds { get { return FlatBounds(transform, size); } }
    }

    public class SpriteMask : Renderer
    {
        public Sprite sprite;
        public override Bounds bounds { get { return FlatBounds(transform, sprite == null ? Vector2.zero : (Vector2)sprite.bounds.size); } }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        public int positionCount { get { return points.Length; } set { Array.Resize(ref points, Math.Max(0, value)); } }
        [Obsolete("Use positionCount instead.")]
        public void SetVertexCount(int count) { positionCount = count; }
        public void SetPosition(int index, Vector3 position) { points[index] = position; }
        public Vector3 GetPosition(int index) { return points[index]; }
        public void SetPositions(Vector3[] positions) { for (int i = 0; i < positions.Length && i < points.Length; i++) points[i] = positions[i]; }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        /// <summary>
        /// This draws nothing, unlike Unity, which draws the wire cube in the Scene view.
        /// </summary>
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class RectTransformUtility
    {
        /// Where the ray through the screen point meets the rect's plane; with a null camera the screen point is taken as canvas (world) coords.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            Ray ray = cam == null ? new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward) : cam.ScreenPointToRay(screenPoint);
            Vector3 normal = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(ray.direction, normal);
            if (Mathf.Abs(denom) < 1e-6f) return false;
            float t = Vector3.Dot(rect.position - ray.origin, normal) / denom;
            worldPoint = ray.GetPoint(t);
            return true;
        }
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}

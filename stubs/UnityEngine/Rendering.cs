// Stand-in for the Unity engine: renderers, materials, textures, the camera and the animator.
// Nothing is drawn; the values are kept so the scripts can read them back.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Shader
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        public static int PropertyToID(string name) => ids.TryGetValue(name, out int id) ? id : ids[name] = ids.Count + 1;
    }

    public class Material : Object
    {
        readonly Dictionary<int, object> props = new Dictionary<int, object>();
        readonly Dictionary<int, (Vector2 scale, Vector2 offset)> tiling = new Dictionary<int, (Vector2, Vector2)>();

        public Material(string name) { this.name = name; }

        /// <summary>
        /// True only after a value was set for the id on this material, whereas Unity answers from
        /// the material's shader, whether or not a value was set.
        /// </summary>
        public bool HasProperty(int id) => props.ContainsKey(id);
        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));
        public Color GetColor(int id) => props.TryGetValue(id, out var v) && v is Color c ? c : default;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public void SetColor(int id, Color c) => props[id] = c;
        public void SetColor(string name, Color c) => SetColor(Shader.PropertyToID(name), c);
        public Texture GetTexture(string name) => props.TryGetValue(Shader.PropertyToID(name), out var v) ? v as Texture : null;
        public void SetTexture(string name, Texture t) => props[Shader.PropertyToID(name)] = t;
        /// <summary>
        /// Nothing in the stub fills tiling, so this always gives (1, 1), and GetTextureOffset
        /// always gives (0, 0), whatever the material would hold in Unity.
        /// </summary>
        public Vector2 GetTextureScale(string name) => tiling.TryGetValue(Shader.PropertyToID(name), out var v) ? v.scale : Vector2.one;
        public Vector2 GetTextureOffset(string name) => tiling.TryGetValue(Shader.PropertyToID(name), out var v) ? v.offset : Vector2.zero;
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<int, Color> colors = new Dictionary<int, Color>();
        public Color GetColor(int id) => colors.TryGetValue(id, out var c) ? c : default;
        public void SetColor(int id, Color c) => colors[id] = c;
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color c) => pixels[y * width + x] = c;

        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
            float fx = x - x0, fy = y - y0;
            var bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            var top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Color.Lerp(bottom, top, fy);
        }
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials = new Material[0];
        MaterialPropertyBlock block = new MaterialPropertyBlock();

        public Material sharedMaterial
        {
            get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
            set => sharedMaterials = new[] { value };
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest) => dest.colors = new Dictionary<int, Color>(block.colors);
        public void SetPropertyBlock(MaterialPropertyBlock src) => block.colors = new Dictionary<int, Color>(src.colors);
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public static Camera main => Engine.objects
            .Where(g => g.activeInHierarchy && g.CompareTag("MainCamera"))
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        float TanHalf => (float)System.Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
        static float Aspect => (float)Screen.width / Screen.height;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            if (Mathf.Abs(local.z) < 1e-6f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(0.5f + local.x / (2 * local.z * TanHalf * Aspect), 0.5f + local.y / (2 * local.z * TanHalf), local.z);
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            var dir = new Vector3((pos.x / Screen.width - 0.5f) * 2 * TanHalf * Aspect, (pos.y / Screen.height - 0.5f) * 2 * TanHalf, 1f);
            return new Ray(transform.position, transform.rotation * dir);
        }
    }

    public class Animator : Behaviour
    {
        // Animation clips' events: setting a trigger calls a method on this object next frame.
        [SerializeField] private Dictionary<string, string> clipEvents = new Dictionary<string, string>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, int> triggers = new Dictionary<string, int>();

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;

        public void SetTrigger(string name)
        {
            triggers[name] = TriggerCount(name) + 1;
            if (clipEvents.TryGetValue(name, out string method))
                Engine.animationEvents.Add((gameObject, method, Engine.frame + 1));
        }

        /// <summary>Host: how many times a trigger was set.</summary>
        public int TriggerCount(string name) => triggers.TryGetValue(name, out int n) ? n : 0;

        /// <summary>Host: ties a trigger to a method, as an animation clip's event does.</summary>
        public void AddClipEvent(string trigger, string method) => clipEvents[trigger] = method;
    }
}

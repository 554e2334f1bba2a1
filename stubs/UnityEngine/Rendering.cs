// Stands in for the Unity engine's rendering, camera, audio and animation components: state only, nothing is drawn or heard.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Shader : Object
    {
        public Shader() { }
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; }
    }

    public class Texture2D : Texture
    {
        byte[] m_Data = System.Array.Empty<byte>();
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
        public byte[] EncodeToPNG() => m_Data;
        // Keeps the bytes; the size comes from a PNG header when there is one.
        public bool LoadImage(byte[] data)
        {
            m_Data = data ?? System.Array.Empty<byte>();
            if (m_Data.Length >= 24 && m_Data[0] == 0x89 && m_Data[1] == 'P' && m_Data[2] == 'N' && m_Data[3] == 'G')
            {
                width = (m_Data[16] << 24) | (m_Data[17] << 16) | (m_Data[18] << 8) | m_Data[19];
                height = (m_Data[20] << 24) | (m_Data[21] << 16) | (m_Data[22] << 8) | m_Data[23];
                return true;
            }
            width = height = 8;
            return m_Data.Length > 0;
        }
        public void Apply() { }
        public void SetPixel(int x, int y, Color color) { }
        public Color GetPixel(int x, int y) => Color.white;
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        public Material() { }
        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; color = source.color; name = source.name; m_Props = new Dictionary<string, object>(source.m_Props); }
        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Color color { get; set; } = Color.white;
        public int renderQueue { get; set; }
        public void SetColor(string propertyName, Color c) => m_Props[propertyName] = c;
        public Color GetColor(string propertyName) => m_Props.TryGetValue(propertyName, out var v) ? (Color)v : Color.white;
        public void SetFloat(string propertyName, float f) => m_Props[propertyName] = f;
        public float GetFloat(string propertyName) => m_Props.TryGetValue(propertyName, out var v) ? (float)v : 0f;
        public void SetTexture(string propertyName, Texture t) => m_Props[propertyName] = t;
        public Texture GetTexture(string propertyName) => m_Props.TryGetValue(propertyName, out var v) ? (Texture)v : null;
        public bool HasProperty(string propertyName) => true;
    }

    public class Renderer : Component
    {
        Material m_Material;
        public bool enabled { get; set; } = true;
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public Material sharedMaterial { get => m_Material; set => m_Material = value; }
        public Material material { get => m_Material; set => m_Material = value; }
        public Material[] sharedMaterials { get => m_Material == null ? new Material[0] : new[] { m_Material }; set => m_Material = value.FirstOrDefault(); }
        public Material[] materials { get => sharedMaterials; set => sharedMaterials = value; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public bool castShadows { get; set; }
        public bool receiveShadows { get; set; }
        // Stand-in: the drawn area in local space, as the component that fills the renderer sets it.
        public Bounds localBounds { get; set; }
        public Bounds bounds
        {
            get
            {
                var t = transform; var lb = localBounds;
                var b = new Bounds(t.TransformPoint(lb.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(t.TransformPoint(lb.center + Vector3.Scale(lb.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
                return b;
            }
        }
    }
    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public bool autodestruct { get; set; }
    }
    public class LineRenderer : Renderer
    {
        public bool useWorldSpace { get; set; } = true;
        public void SetVertexCount(int count) { }
        public void SetPosition(int index, Vector3 position) { }
        public void SetWidth(float start, float end) { }
        public void SetColors(Color start, Color end) { }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public int[] triangles { get; set; } = new int[0];
        public Bounds bounds { get; set; }
        public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (var v in vertices) b.Encapsulate(v);
            bounds = b;
        }
        public void RecalculateNormals() { }
        public void MarkDynamic() { }
    }
    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
        public Mesh sharedMesh { get => mesh; set => mesh = value; }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = Color.black;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.SolidColor;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
        public float pixelWidth => pixelRect.width;
        public float pixelHeight => pixelRect.height;
        public float aspect => pixelHeight == 0 ? 1f : pixelWidth / pixelHeight;

        public static Camera main => allCameras.FirstOrDefault(c => c.CompareTag("MainCamera"));
        public static Camera[] allCameras => Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
        public static Camera current => main;
        public static int allCamerasCount => allCameras.Length;

        Vector2 HalfSize => new Vector2(orthographicSize * aspect, orthographicSize);
        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            var h = HalfSize;
            return transform.TransformPoint(new Vector3((p.x - 0.5f) * 2f * h.x, (p.y - 0.5f) * 2f * h.y, p.z));
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var h = HalfSize; var l = transform.InverseTransformPoint(p);
            return new Vector3(l.x / (2f * h.x) + 0.5f, l.y / (2f * h.y) + 0.5f, l.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) { var r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
        public Vector3 ViewportToScreenPoint(Vector3 p) { var r = pixelRect; return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z); }
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
    }

    public class AudioClip : Object
    {
        public AudioClip() { }
        public float length { get; set; }
        public int samples => (int)(length * frequency);
        public int frequency => 44100;
        public int channels => 2;
        public bool isReadyToPlay => true;
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public class AudioSource : Behaviour
    {
        bool m_Playing;
        float m_Start;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerVolume { get; set; }
        public float time { get => m_Playing ? Time.time - m_Start : 0f; set => m_Start = Time.time - value; }
        // Stand-in: the last clip given to PlayOneShot.
        public AudioClip lastOneShot { get; private set; }
        public bool isPlaying => m_Playing && clip != null && enabled && gameObject.activeInHierarchy
            && (loop || Time.time <= m_Start + clip.length);
        public void Play() { m_Playing = true; m_Start = Time.time; }
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) { m_Playing = true; m_Start = Time.time + delay; }
        public void Stop() => m_Playing = false;
        public void Pause() => m_Playing = false;
        public void PlayOneShot(AudioClip clip) => lastOneShot = clip;
        public void PlayOneShot(AudioClip clip, float volumeScale) => lastOneShot = clip;
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public class AnimationClip : Object
    {
        public AnimationClip() { }
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
    }

    [System.Serializable]
    public class AnimationState
    {
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; }
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length => clip != null ? clip.length : 0f;
        public float normalizedTime { get => length > 0 ? time / length : 0f; set => time = value * length; }
    }

    public class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> m_States = new List<AnimationState>();
        AnimationClip m_Clip;
        public AnimationClip clip { get => m_Clip; set { m_Clip = value; if (value != null && this[value.name] == null) AddClip(value, value.name); } }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public AnimationState this[string name] => m_States.FirstOrDefault(s => s.name == name);
        public void AddClip(AnimationClip clip, string newName) => m_States.Add(new AnimationState { clip = clip, name = newName, wrapMode = clip.wrapMode });
        public AnimationClip GetClip(string name) => this[name]?.clip;
        public int GetClipCount() => m_States.Count;
        public bool isPlaying => m_States.Any(s => s.enabled);
        public bool IsPlaying(string name) => this[name]?.enabled == true;
        public bool Play() => clip != null && Play(clip.name);
        public bool Play(string animation)
        {
            var s = this[animation];
            if (s == null) return false;
            foreach (var o in m_States) o.enabled = false;
            s.enabled = true; s.time = 0f; s.weight = 1f;
            return true;
        }
        public bool Play(PlayMode mode) => Play();
        public void Stop() { foreach (var s in m_States) { s.enabled = false; s.time = 0f; } }
        public void Stop(string name) { var s = this[name]; if (s != null) { s.enabled = false; s.time = 0f; } }
        public void Sample() { }
        public IEnumerator GetEnumerator() => m_States.ToArray().GetEnumerator();
    }
}

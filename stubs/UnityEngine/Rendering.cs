// Stands in for the Unity engine's rendering, camera, audio and animation components: state only, nothing is drawn or heard.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    public class Shader : Object
    {
        public Shader() { }
        /// <summary>
        /// Any name gives a new Shader here, whereas Unity's Shader.Find returns null for a shader
        /// it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        byte[] m_Data = System.Array.Empty<byte>();
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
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
            // Data that is not a PNG is not decoded. It only sets an 8 by 8 size and returns true
            // whenever the data is non-empty, whereas Unity also decodes JPG and returns false for
            // data it cannot read.
            width = height = 8;
            return m_Data.Length > 0;
        }
    }

    public class Material : Object
    {
        public Material() { }
        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; color = source.color; name = source.name; }
        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        Material m_Material;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get => m_Material; set => m_Material = value; }
        /// <summary>
        /// This returns the shared material itself, whereas Unity's material getter makes a copy
        /// for this renderer on first use and keeps it.
        /// </summary>
        public Material material { get => m_Material; set => m_Material = value; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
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
    }


    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        public int cullingMask { get; set; } = -1;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
        public float aspect => pixelRect.height == 0 ? 1f : pixelRect.width / pixelRect.height;

        public static Camera main => allCameras.FirstOrDefault(c => c.CompareTag("MainCamera"));
        public static Camera[] allCameras => Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();

        /// <summary>
        /// The mapping built from this is always orthographic, whatever orthographic holds, whereas
        /// Unity uses the field of view for a perspective camera.
        /// </summary>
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
        public float time { get => m_Playing ? Time.time - m_Start : 0f; set => m_Start = Time.time - value; }
        // Stand-in: the last clip given to PlayOneShot.
        public AudioClip lastOneShot { get; private set; }
        public bool isPlaying => m_Playing && clip != null && enabled && gameObject.activeInHierarchy
            && (loop || Time.time <= m_Start + clip.length);
        public void Play() { m_Playing = true; m_Start = Time.time; }
        public void PlayDelayed(float delay) { m_Playing = true; m_Start = Time.time + delay; }
        public void Stop() => m_Playing = false;
        /// <summary>
        /// Pause is the same as Stop here, so time reads 0 afterwards, whereas Unity keeps the
        /// position for UnPause.
        /// </summary>
        public void Pause() => m_Playing = false;
        public void PlayOneShot(AudioClip clip) => lastOneShot = clip;
        public void PlayOneShot(AudioClip clip, float volumeScale) => lastOneShot = clip;
    }

    public class AnimationClip : Object
    {
        public AnimationClip() { }
        public float length { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
    }

    [System.Serializable]
    public class AnimationState
    {
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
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
        public WrapMode wrapMode { get; set; }
        public AnimationState this[string name] => m_States.FirstOrDefault(s => s.name == name);
        public void AddClip(AnimationClip clip, string newName) => m_States.Add(new AnimationState { clip = clip, name = newName, wrapMode = clip.wrapMode });
        public AnimationClip GetClip(string name) => this[name]?.clip;
        public bool isPlaying => m_States.Any(s => s.enabled);
        public bool Play() => clip != null && Play(clip.name);
        public bool Play(string animation)
        {
            var s = this[animation];
            if (s == null) return false;
            foreach (var o in m_States) o.enabled = false;
            s.enabled = true; s.time = 0f;
            return true;
        }
        public void Stop() { foreach (var s in m_States) { s.enabled = false; s.time = 0f; } }
        public IEnumerator GetEnumerator() => m_States.ToArray().GetEnumerator();
    }
}

// Stands in for the Unity engine's drawing, physics, sound and animation components: a plain stand-in,
// not the engine. They hold what is set on them and draw, collide and play nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();

        public Camera()
        {
            cameras.Add(this);
            fieldOfView = 60f;
            orthographicSize = 5f;
            nearClipPlane = 0.3f;
            farClipPlane = 1000f;
            cullingMask = -1;
            rect = new Rect(0f, 0f, 1f, 1f);
        }

        // The first live, enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (var c in cameras.ToArray())
                {
                    if (c.isDestroyed) { cameras.Remove(c); continue; }
                    if (c.isActiveAndEnabled && c.tag == "MainCamera" && c.gameObject.inScene) return c;
                }
                return null;
            }
        }

        /// <summary>
        /// Unlike Unity, where current is the camera now rendering and is null outside rendering,
        /// this stub always gives Camera.main, so it can be non-null at any time.
        /// </summary>
        public static Camera current
        {
            get { return main; }
        }

        public float fieldOfView { get; set; }

        public float fov
        {
            get { return fieldOfView; }
            set { fieldOfView = value; }
        }
        public float orthographicSize { get; set; }
        public bool orthographic { get; set; }
        public float nearClipPlane { get; set; }
        public float farClipPlane { get; set; }
        public float depth { get; set; }
        public int cullingMask { get; set; }
        public CameraClearFlags clearFlags { get; set; }
        public DepthTextureMode depthTextureMode { get; set; }
        public Rect rect { get; set; }
        public RenderTexture targetTexture { get; set; }

        Rect pixelRect
        {
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
        }

        public float pixelWidth { get { return pixelRect.width; } }
        public float pixelHeight { get { return pixelRect.height; } }

        public float aspect
        {
            get { return pixelHeight == 0f ? 1f : pixelWidth / pixelHeight; }
        }

        // Screen point = pixels from the bottom left, z = distance from the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            var r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var r = pixelRect;
            return ViewportToWorldPoint(new Vector3(r.width == 0f ? 0f : (position.x - r.x) / r.width, r.height == 0f ? 0f : (position.y - r.y) / r.height, position.z));
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = transform.InverseTransformPoint(position);
            float hh = HalfHeight(local.z);
            float hw = hh * aspect;
            return new Vector3(hw == 0f ? 0.5f : 0.5f + local.x / (2f * hw), hh == 0f ? 0.5f : 0.5f + local.y / (2f * hh), local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hh = HalfHeight(position.z);
            float hw = hh * aspect;
            return transform.TransformPoint(new Vector3((position.x - 0.5f) * 2f * hw, (position.y - 0.5f) * 2f * hh, position.z));
        }

        float HalfHeight(float distance)
        {
            return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            var far = ScreenToWorldPoint(new Vector3(position.x, position.y, farClipPlane));
            return new Ray(near, far - near);
        }

        /// <summary>
        /// Empty in this stub, so nothing is drawn and targetTexture is never written, unlike
        /// Unity's Render, which renders the camera's view at once.
        /// </summary>
        public void Render()
        {
        }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1,
        DepthNormals = 2
    }

    public class Renderer : Component
    {
        Material[] materials = new Material[0];
        bool on = true;

        public bool enabled
        {
            get { return on; }
            set { on = value; }
        }

        public bool isVisible
        {
            get { return on && gameObject != null && gameObject.activeInHierarchy; }
        }

        public Material sharedMaterial
        {
            get { return materials.Length > 0 ? materials[0] : null; }
            set { materials = new[] { value }; }
        }

        // Each renderer has its own copy of its first material, as the engine gives.
        public Material material
        {
            get
            {
                if (materials.Length == 0 || materials[0] == null) materials = new[] { new Material((Shader)null) };
                return materials[0];
            }
            set { materials = new[] { value }; }
        }

        /// <summary>
        /// This stub always gives a box of zero size at the object's position, unlike Unity, which
        /// gives the world-space box around what the renderer draws.
        /// </summary>
        public Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
        public float maxParticleSize { get; set; }
        public ParticleSystemRenderMode renderMode { get; set; }
    }

    public enum ParticleSystemRenderMode
    {
        Billboard = 0,
        Stretch = 1,
        HorizontalBillboard = 2,
        VerticalBillboard = 3,
        Mesh = 4
    }

    // Holds the mesh of an object; a blank one is a flat piece facing up.
    public class MeshFilter : Component
    {
        Mesh mesh;

        public Mesh sharedMesh
        {
            get
            {
                if (mesh == null) mesh = new Mesh { normals = new[] { Vector3.up } };
                return mesh;
            }
            set { mesh = value; }
        }
    }

    public class LineRenderer : Renderer
    {
        readonly List<Vector3> points = new List<Vector3>();

        public void SetVertexCount(int count)
        {
            while (points.Count < count) points.Add(Vector3.zero);
            if (points.Count > count) points.RemoveRange(count, points.Count - count);
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < points.Count) points[index] = position;
        }

        public void SetWidth(float start, float end)
        {
            widths = new Vector2(start, end);
        }

        Vector2 widths;

    }

    public class Collider : Component
    {
        bool on = true;

        public bool enabled
        {
            get { return on; }
            set { on = value; }
        }

        public bool isTrigger { get; set; }

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        // Meets the ray with the collider's world bounds (a box test).
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            var b = bounds;
            // The base Collider and MeshCollider always give zero-size bounds here, so a ray never
            // hits them, unlike Unity, where a MeshCollider is hit on its mesh.
            if (b.size == Vector3.zero) return false;
            float near = 0f, far = distance;
            Vector3 o = ray.origin, d = ray.direction, min = b.min, max = b.max;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1E-8f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                near = Mathf.Max(near, t1);
                far = Mathf.Min(far, t2);
                if (near > far) return false;
            }
            hitInfo.point = ray.GetPoint(near);
            hitInfo.distance = near;
            hitInfo.collider = this;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public BoxCollider()
        {
            size = Vector3.one;
        }

        public Vector3 center { get; set; }
        public Vector3 size { get; set; }

        public override Bounds bounds
        {
            get
            {
                var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
                var e = size * 0.5f;
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return b;
            }
        }
    }

    public class SphereCollider : Collider
    {
        public SphereCollider()
        {
            radius = 0.5f;
        }

        public Vector3 center { get; set; }
        public float radius { get; set; }

        public override Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
            }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Rigidbody : Component
    {
        public bool freezeRotation { get; set; }
        public Vector3 velocity { get; set; }
    }

    // Nothing is animated: a clip plays for its length of game time (blank clips have none) and then ends.
    // A state asked for by name is made on first ask and holds what is set on it.
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        string playingName;
        float endTime;

        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                if (!states.TryGetValue(name, out s))
                {
                    s = new AnimationState { name = name, length = clip != null && clip.name == name ? clip.length : 0f, speed = 1f };
                    states[name] = s;
                }
                return s;
            }
        }

        public AnimationClip clip { get; set; }
        public WrapMode wrapMode { get; set; }

        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        public bool Play(string animation)
        {
            playingName = animation;
            endTime = Time.time + this[animation].length;
            return true;
        }

        public void CrossFade(string animation)
        {
            Play(animation);
        }

        public void Stop()
        {
            playingName = null;
        }

        public bool isPlaying
        {
            get { return playingName != null && Time.time < endTime; }
        }

        public bool IsPlaying(string name)
        {
            return isPlaying && playingName == name;
        }

        public void Sample()
        {
        }
    }

    public class AnimationState
    {
        public string name { get; set; }
        public float length { get; internal set; }
        public float speed { get; set; }
        public float time { get; set; }
        public float normalizedTime { get; set; }
        public float weight { get; set; }
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public class ParticleSystem : Component
    {
        bool playing;

        public float startSize { get; set; }
        public Color startColor { get; set; }
        public float duration { get; set; }
        public bool loop { get; set; }
        public bool enableEmission { get; set; }

        public bool isPlaying
        {
            get { return playing; }
        }

        public void Play()
        {
            playing = true;
        }

        /// <summary>
        /// withChildren is ignored in this stub; Unity, when it is true, also plays the particle
        /// systems on the children.
        /// </summary>
        public void Play(bool withChildren)
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        public void Pause()
        {
            playing = false;
        }

        public void Clear()
        {
        }

        public void Simulate(float t)
        {
        }

        /// <summary>
        /// Emits nothing in this stub, unlike Unity, which spawns count particles at once.
        /// </summary>
        public void Emit(int count)
        {
        }
    }

    public class AudioSource : Behaviour
    {
        bool playing;

        public AudioSource()
        {
            volume = 1f;
            pitch = 1f;
        }

        public AudioClip clip { get; set; }
        public float volume { get; set; }
        public float pitch { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float time { get; set; }

        /// <summary>
        /// Unlike Unity, where isPlaying turns false once a clip that does not loop has played to
        /// its end, here it stays true after Play until Stop or Pause is called.
        /// </summary>
        public bool isPlaying
        {
            get { return playing; }
        }

        public void Play()
        {
            playing = clip != null;
        }

        public void Stop()
        {
            playing = false;
        }

        public void Pause()
        {
            playing = false;
        }

    }

    public class Light : Behaviour
    {
        public int cullingMask { get; set; }
        public Color color { get; set; }
        public float intensity { get; set; }
        public float range { get; set; }
    }

    public class Skybox : Behaviour
    {
        public Material material { get; set; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
        public Color color { get; set; }
    }

    public class GUIText : Behaviour
    {
        public string text { get; set; }
        public Color color { get; set; }
        public Material material { get; set; }
    }

    public class GUITexture : Behaviour
    {
        public Texture texture { get; set; }
        public Color color { get; set; }
    }
}

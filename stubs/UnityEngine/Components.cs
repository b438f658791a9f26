// Plain stand-in for the game engine's API (UnityEngine, UnityEngine.AI): state holders where nothing is drawn or heard, colliders, a top-down camera over the ground plane y = 0, the attributes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public string state = "";   // the last state Play or CrossFade asked for
        public float speed = 1f;
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => state = stateName;
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1) => state = stateName;
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        public bool isPlaying => playing;
        public void Play() => playing = true;
        public void Stop() => playing = false;
    }

    public class ParticleSystem : Component
    {
        [SerializeField] bool m_Emission = true;
        public EmissionModule emission => new EmissionModule(this);
        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get => system.m_Emission; set => system.m_Emission = value; }
        }
    }

    public class Texture : Object { }
    public class Texture2D : Texture
    {
        public byte[] bytes;   // what LoadImage was given
        public Texture2D(int width, int height) { }
        /// <summary>
        /// LoadImage keeps the bytes and always returns true, unlike Unity, which returns false for
        /// data it cannot decode as an image; the width and height given to the constructor are
        /// also dropped.
        /// </summary>
        public bool LoadImage(byte[] data) { bytes = data; return true; }
    }

    public sealed class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }

    public class Material : Object
    {
        public Texture mainTexture;
        internal Material() { }
        // Nothing is drawn, so a shader's value is not kept.
        public void SetFloat(string name, float value) { }
    }

    public class Renderer : Behaviour
    {
        Material instance;
        public Material material => instance ?? (instance = new Material());
        public Material[] materials => new[] { material };
    }
    public class SkinnedMeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    // A box of "size" (scaled with its object) around its object's position; overlaps raise OnTriggerEnter/OnTriggerStay on each fixed step.
    public class Collider : Behaviour
    {
        public Vector3 size = Vector3.one;
        internal Vector3 Extents
        {
            get { Vector3 s = Vector3.Scale(size, transform.lossyScale) * 0.5f; return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)); }
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
    }

    [Serializable]
    public struct LayerMask
    {
        public int value;
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        /// <summary>
        /// A name that is not defined is appended and gets the next index here, unlike Unity, which
        /// returns -1; so NameToLayer("GroundRaycast") in Physics.Raycast yields a layer even
        /// though the starting list lacks that name.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (!names.Contains(layerName)) names.Add(layerName);
            return names.IndexOf(layerName);
        }
    }

    // A plain top-down camera: it looks straight down on the ground plane y = 0, showing 2 * orthographicSize world units across the screen's height.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public static Camera main => Engine.objects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float unit = 2f * orthographicSize / Screen.height;
            Vector3 p = transform.position;
            return new Ray(new Vector3(p.x + (pos.x - Screen.width / 2f) * unit, p.y, p.z + (pos.y - Screen.height / 2f) * unit), Vector3.down);
        }
    }

    public static class Physics
    {
        // Only the ground plane y = 0 is hit, on the "GroundRaycast" layer.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            if ((layerMask & (1 << LayerMask.NameToLayer("GroundRaycast"))) == 0 || ray.direction.y >= 0) return false;
            float t = -ray.origin.y / ray.direction.y;
            if (t < 0 || t > maxDistance) return false;
            hitInfo = new RaycastHit { point = ray.origin + ray.direction * t, distance = t };
            return true;
        }
    }

    public sealed class SerializeField : Attribute { }
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    public sealed class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; public int order; }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}

namespace UnityEngine.AI
{
    // SetDestination moves the agent straight toward the destination at speed each frame, stopping within stoppingDistance.
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        Vector3? destination;
        public Vector3 velocity { get; private set; }
        /// <summary>
        /// SetDestination always returns true and needs no baked NavMesh, unlike Unity, which
        /// returns false when the agent is not on a NavMesh or the request fails.
        /// </summary>
        public bool SetDestination(Vector3 target) { destination = target; return true; }

        internal void Move(float dt)
        {
            velocity = Vector3.zero;
            if (destination == null) return;
            Vector3 to = destination.Value - transform.position;
            to.y = 0;
            float dist = to.magnitude;
            if (dist <= stoppingDistance || dist == 0) return;
            velocity = to / dist * speed;
            transform.position += to / dist * Math.Min(speed * dt, dist - stoppingDistance);
        }
    }
}

// Stand-in for Unity's UnityEngine: the plain members that CharmaKameleon and its host call. No engine, no GPU:
// objects, components and messages run in this process, and textures are pixel arrays.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; } = "";

        public int GetInstanceID() => RuntimeHelpers.GetHashCode(this);

        // Clones a GameObject with its components, then runs their Awake, as Unity does.
        public static T Instantiate<T>(T original) where T : Object
        {
            // This stub accepts only a GameObject, and a component throws InvalidCastException,
            // while Unity also clones a component's whole object. Each component is
            // shallow-copied, so list and other reference fields stay shared with the original,
            // unlike Unity, which copies serialized fields into the clone.
            var source = (GameObject)(Object)original;
            var clone = new GameObject(source.name + "(Clone)");
            clone.m_components.Clear();
            foreach (var component in source.m_components)
            {
                var copy = (Component)component.MemberwiseClone();
                copy.gameObject = clone;
                clone.m_components.Add(copy);
            }
            clone.SendMessage("Awake");
            return (T)(Object)clone;
        }

        public static void Destroy(Object obj)
        {
            // The removal is immediate and a GameObject passed in is ignored. OnDestroy is not
            // sent. Unity destroys either kind after the current frame.
            if (obj is Component component) component.gameObject.m_components.Remove(component);
        }

        public static void DestroyImmediate(Object obj) => Destroy(obj);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
        }

        public Transform transform => GetComponent<Transform>();

        public T AddComponent<T>() where T : Component, new()
        {
            // No Awake runs here, unlike Unity, which calls it as the component is added, so
            // callers send it themselves.
            var component = new T { gameObject = this };
            m_components.Add(component);
            return component;
        }

        public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();

        // There are no child objects here: the components of this object.
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_components.OfType<T>().ToArray();

        // Calls the named method, private too, on each MonoBehaviour: how the host runs Awake, Update and OnDestroy.
        public void SendMessage(string methodName)
        {
            // A behaviour without the method is skipped silently, where Unity's default option
            // logs an error.
            foreach (var behaviour in m_components.OfType<MonoBehaviour>().ToList())
            {
                behaviour.GetType()
                    .GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    ?.Invoke(behaviour, null);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class MonoBehaviour : Component { }

    public class Transform : Component
    {
        public Vector3 localScale = Vector3.one;
        public Vector3 position;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DisallowMultipleComponent : Attribute { }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one => new Vector3(1f, 1f, 1f);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        /// <summary>
        /// Equality is exact here, while Unity's Vector3 equality also holds within a small
        /// tolerance.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        public static float Distance(Vector3 a, Vector3 b) =>
            (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));

        public override bool Equals(object other) => other is Vector3 v && v == this;
        public override int GetHashCode() => (x, y, z).GetHashCode();
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public static class Mathf
    {
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Clamp01(float value) => Math.Min(1f, Math.Max(0f, value));
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public static class Time
    {
        public static float time;  // seconds since the game started, advanced by the host
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine(message);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1f, 1f, 1f);
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public enum TextureFormat { RGBA32 = 4 }

    public enum RenderTextureFormat { ARGB32 = 0 }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
        }
    }

    public class Renderer : Component
    {
        private Material[] m_materials = new Material[0];
        private Renderer m_owner;

        // As in Unity, the first read gives this renderer its own copies, so that changing a clone's materials
        // leaves the prefab's and the other clones' as they were.
        public Material[] materials
        {
            get
            {
                if (m_owner != this)
                {
                    m_materials = m_materials.Select(m => new Material(m)).ToArray();
                    m_owner = this;
                }
                return (Material[])m_materials.Clone();
            }
            set
            {
                m_materials = (Material[])value.Clone();
                m_owner = this;
            }
        }
    }

    public class Texture : Object
    {
        internal Color32[] m_pixels;

        protected Texture(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_pixels = new Color32[width * height];
        }

        public int width { get; }
        public int height { get; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : base(width, height) { }

        public Color32[] GetPixels32() => (Color32[])m_pixels.Clone();

        /// <summary>
        /// The array's length is not checked against width times height, unlike Unity, which
        /// rejects a wrong pixel count.
        /// </summary>
        public void SetPixels32(Color32[] colors) => m_pixels = (Color32[])colors.Clone();

        // Copies a block of RenderTexture.active's pixels into this texture.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    m_pixels[(destY + y) * width + destX + x] = from.m_pixels[((int)source.y + y) * from.width + (int)source.x + x];
                }
            }
        }

        // Unity uploads the pixels to the GPU here; there is none.
        public void Apply(bool updateMipmaps = true) { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        private RenderTexture(int width, int height) : base(width, height) { }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) =>
            new RenderTexture(width, height);

        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    /// <summary>
    /// Blit leaves RenderTexture.active unchanged in this stub, while Unity's Blit makes dest the
    /// active target.
    /// </summary>
    public static class Graphics
    {
        // Copies the source's pixels; textures of one size only (Unity would also scale).
        public static void Blit(Texture source, RenderTexture dest) =>
            Array.Copy(source.m_pixels, dest.m_pixels, dest.m_pixels.Length);
    }
}

// Stand-in for the Unity engine: only the members the plug-in calls. Objects, components, the
// transform tree, rect layout and a frame loop are done for real; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        internal virtual bool Destroyed => destroyed;
        private static bool Alive(Object value) => (object)value != null && !value.Destroyed;
        public static implicit operator bool(Object value) => Alive(value);
        public static bool operator ==(Object a, Object b) =>
            ReferenceEquals(a, b) || (!Alive(a) && !Alive(b));
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>As in Unity, the object goes at the end of the frame.</summary>
        public static void Destroy(Object value) => Frame.Doomed.Add(value);
    }

    /// <summary>The engine's loop, which the host runs; not a Unity API.</summary>
    public static class Frame
    {
        internal static readonly List<MonoBehaviour> Behaviours = new();
        internal static readonly List<Object> Doomed = new();

        internal static void Call(object target, string message) => target.GetType()
            .GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?.Invoke(target, null);

        /// <summary>Runs Update on each live, active behaviour, then ends the frame.</summary>
        public static void Run()
        {
            foreach (var behaviour in Behaviours.ToArray())
                if (behaviour && behaviour.gameObject.activeInHierarchy) Call(behaviour, "Update");
            End();
        }

        private static void End()
        {
            foreach (var value in Doomed.ToArray())
            {
                if (value is GameObject gameObject) gameObject.Remove();
                // A destroyed component stays in its object's component list, so GetComponent can
                // still return it, though it then tests false; Unity removes it from the object.
                value.destroyed = true;
            }
            Doomed.Clear();
            Behaviours.RemoveAll(behaviour => !behaviour);
            Input.Down.Clear();
        }

        /// <summary>Destroys every object that has a behaviour, as unloading the scene does.</summary>
        public static void Unload()
        {
            foreach (var behaviour in Behaviours) Object.Destroy(behaviour.gameObject);
            End();
        }
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> components = new();
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; private set; }

        public bool activeInHierarchy =>
            activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = (Transform)AddComponent(types.Contains(typeof(RectTransform))
                ? typeof(RectTransform) : typeof(Transform));
            foreach (var type in types.Where(type => !typeof(Transform).IsAssignableFrom(type)))
                AddComponent(type);
        }

        /// <summary>
        /// Only sets the flag, with no OnEnable or OnDisable; a behaviour added while its object
        /// was inactive never gets Awake here, where Unity runs it on first activation.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        /// <summary>Runs Awake, as Unity does when the object is active.</summary>
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (component is not MonoBehaviour behaviour) return component;
            Frame.Behaviours.Add(behaviour);
            // Start and OnEnable are never called in this stub; Unity runs OnEnable on adding the
            // component and Start before its first Update.
            if (activeInHierarchy) Frame.Call(behaviour, "Awake");
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        private IEnumerable<T> InChildren<T>(bool inactive)
        {
            if (!inactive && !activeSelf) return Enumerable.Empty<T>();
            return components.OfType<T>().Concat(transform.children
                .SelectMany(child => child.gameObject.InChildren<T>(inactive)));
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) =>
            InChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            InChildren<T>(includeInactive).ToArray();

        public T GetComponentInParent<T>() =>
            GetComponent<T>() is { } found ? found : transform.parent ? transform.parent.GetComponentInParent<T>() : default;

        internal void Remove()
        {
            destroyed = true;
            foreach (var child in transform.children.ToArray()) child.gameObject.Remove();
            transform.SetParent(null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal override bool Destroyed => destroyed || gameObject.Destroyed;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) =>
            gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new();
        public Transform parent { get; private set; }
        public Vector3 position { get; set; }

        /// <summary>
        /// worldPositionStays is ignored, and position is a plain stored value, so moving a parent
        /// never moves its children, unlike Unity.
        /// </summary>
        public void SetParent(Transform value, bool worldPositionStays = true)
        {
            parent?.children.Remove(this);
            parent = value;
            value?.children.Add(this);
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    /// <summary>Its rect follows from the parent's rect, the anchors and the offsets.</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new(.5f, .5f);
        public Vector2 anchorMax { get; set; } = new(.5f, .5f);
        public Vector2 pivot { get; set; } = new(.5f, .5f);
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }

        public Vector2 offsetMin
        {
            get => anchoredPosition - sizeDelta * pivot;
            set
            {
                var change = value - offsetMin;
                sizeDelta -= change;
                anchoredPosition += change * (Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + sizeDelta * (Vector2.one - pivot);
            set
            {
                var change = value - offsetMax;
                sizeDelta += change;
                anchoredPosition += change * pivot;
            }
        }

        public Rect rect
        {
            get
            {
                // With no RectTransform parent, the outer size is zero, so a root's rect is its
                // sizeDelta alone; in Unity, a screen-space root canvas takes the screen's size.
                var outer = parent is RectTransform owner ? owner.rect : default;
                var size = new Vector2(outer.width, outer.height) * (anchorMax - anchorMin) + sizeDelta;
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }
    }

    public record struct Vector2(float x, float y)
    {
        public static Vector2 zero => new(0f, 0f);
        public static Vector2 one => new(1f, 1f);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, Vector2 b) => new(a.x * b.x, a.y * b.y);
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static float Distance(Vector3 a, Vector3 b) =>
            MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
    }

    public record struct Rect(float x, float y, float width, float height);

    public record struct Color(float r, float g, float b, float a = 1f)
    {
        public static Color clear => new(0f, 0f, 0f, 0f);
        public static Color white => new(1f, 1f, 1f);
    }

    public enum TextureFormat { RGBA32 }

    public sealed class Texture2D : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }

        /// <summary>
        /// format and mipChain are ignored.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }
    }

    public static class ImageConversion
    {
        /// <summary>Takes the size from the PNG header; the pixels are not kept, nothing draws.</summary>
        public static bool LoadImage(Texture2D texture, byte[] data, bool markNonReadable)
        {
            // Only PNG is read here; JPEG data, which Unity also loads, gives false.
            if (data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            texture.width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            texture.height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot is ignored and not kept.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new() { texture = texture, rect = rect };
    }

    public sealed class Material : Object
    {
    }

    public enum KeyCode { None, F7 }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> Down = new();

        /// <summary>The player presses a key during this frame; not a Unity API.</summary>
        public static void Press(KeyCode key) => Down.Add(key);
        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() => listeners.ToList().ForEach(call => call());
    }
}

// Stand-in for the Unity engine, not Unity: the scene objects that src/ calls, written from
// what its scripts need. Activation runs the scripts' Awake, OnEnable and OnDisable as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base class of everything the engine holds in a scene.
    /// </summary>
    public class Object
    {
        private string _name;

        /// <summary>The object's name; a component shares the name of its GameObject.</summary>
        public virtual string name
        {
            get => _name;
            set => _name = value;
        }
    }

    /// <summary>
    /// An object in the scene: a Transform, components, and its own active state.
    /// </summary>
    public sealed class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();

        /// <summary>Creates an active GameObject at the root of the scene.</summary>
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            _components.Add(transform);
        }

        public Transform transform { get; }

        /// <summary>The state set by SetActive, whatever the parents' state.</summary>
        public bool activeSelf { get; private set; } = true;

        /// <summary>True when this object and all its parents are active.</summary>
        public bool activeInHierarchy =>
            activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelf == value)
            {
                return;
            }
            activeSelf = value;
            UpdateHierarchy();
        }

        public T GetComponent<T>()
        {
            foreach (Component component in _components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default;
        }

        /// <summary>
        /// Adds a component; a script on an object that is active in the hierarchy gets Awake and
        /// OnEnable at once.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            _components.Add(component);
            UpdateHierarchy();
            return component;
        }

        /// <summary>
        /// Brings every script of this object and its children in line with its active state.
        /// Scripts may change states while they run; each one is told only of real changes.
        /// </summary>
        internal void UpdateHierarchy()
        {
            foreach (Component component in _components.ToArray())
            {
                (component as MonoBehaviour)?.UpdateState();
            }
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.UpdateHierarchy();
            }
        }
    }

    /// <summary>
    /// A part of a GameObject.
    /// </summary>
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    /// <summary>
    /// The place of a GameObject in the hierarchy.
    /// </summary>
    public sealed class Transform : Component
    {
        private readonly List<Transform> _children = new List<Transform>();

        public Transform parent { get; private set; }

        public int childCount => _children.Count;

        public Transform GetChild(int index) => _children[index];

        /// <summary>
        /// Moves the object under another parent (null: the scene root); its scripts follow the
        /// active state that the new parent gives it.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            parent?._children.Remove(this);
            parent = newParent;
            newParent?._children.Add(this);
            gameObject.UpdateHierarchy();
        }
    }

    /// <summary>
    /// Fades a UI object and its children and lets them take clicks or not.
    /// </summary>
    public sealed class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    /// <summary>
    /// Writes the engine's log to the console.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message, Object context = null) => Write("", message, context);

        public static void LogWarning(object message, Object context = null) => Write("Warning: ", message, context);

        public static void LogError(object message, Object context = null) => Write("Error: ", message, context);

        private static void Write(string level, object message, Object context)
        {
            Console.WriteLine(context == null ? $"{level}{message}" : $"{level}{message} ({context.name})");
        }
    }

    public static class Mathf
    {
        public static float Max(float a, float b) => a > b ? a : b;
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    /// <summary>Marks a private field that the scene stores and SceneLoader may set.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }
}

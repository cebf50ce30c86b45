// Stand-in for the Unity engine: GameObject, Component, Behaviour.
// The scenes and prefabs are not written, so GetComponent<T>() on an object without a T adds a blank T
// (for component types that can be added; for an interface or abstract type, or a RectTransform on
// an object made with a plain Transform, it returns null).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelf_ = true, isAsset, keptOnLoad;
        readonly Transform transform_;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        // A RectTransform among the types makes a UI object, as in Unity.
        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            foreach (Type t in components)
                if (t != typeof(RectTransform)) AddComponent(t);
        }

        internal GameObject(string name, bool rectTransform, bool asset = false)
        {
            objectName = name;
            isAsset = asset;
            transform_ = rectTransform ? new RectTransform() : new Transform();
            transform_.gameObject = this;
            components.Add(transform_);
            if (!asset) EngineLoop.objects.Add(this);
        }

        public Transform transform { get { return transform_; } }
        /// <summary>
        /// Any string is accepted, unlike Unity, which throws when the tag is not defined in the
        /// project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return activeSelf_; } }
        public bool activeInHierarchy { get { return activeSelf_ && (transform_.parent == null || transform_.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (value == activeSelf_) return;
            bool was = activeInHierarchy;
            activeSelf_ = value;
            if (was != activeInHierarchy) EngineLoop.ActiveChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>
        /// None of Unity's checks are made: RequireComponent adds nothing, and neither
        /// DisallowMultipleComponent nor a second Transform is refused.
        /// </summary>
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy && !isAsset) EngineLoop.Awaken(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T && !c.destroyed) return (T)(object)c;
            Type t = typeof(T);
            if (t.IsAbstract || t.IsInterface || !typeof(Component).IsAssignableFrom(t) || t == typeof(RectTransform)) return default(T);
            return (T)(object)AddComponent(t);
        }

        // Unlike GetComponent, adds nothing.
        public bool TryGetComponent<T>(out T component)
        {
            foreach (Component c in components)
                if (c is T && !c.destroyed) { component = (T)(object)c; return true; }
            component = default(T);
            return false;
        }
    }

    public class Component : Object
    {
        [NonSerialized] GameObject gameObject_;

        public GameObject gameObject { get { return gameObject_; } internal set { gameObject_ = value; } }
        public Transform transform { get { return gameObject_.transform; } }
        public override string name { get { return gameObject_.name; } set { gameObject_.name = value; } }

        public T GetComponent<T>() { return gameObject_.GetComponent<T>(); }
        public bool TryGetComponent<T>(out T component) { return gameObject_.TryGetComponent(out component); }

        // Unity 4's shortcut.
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
    }

    public class Behaviour : Component
    {
        internal bool enabled_ = true;

        public bool enabled
        {
            get { return enabled_; }
            set
            {
                if (value == enabled_) return;
                enabled_ = value;
                MonoBehaviour b = this as MonoBehaviour;
                if (b != null && b.awoken && gameObject.activeInHierarchy) EngineLoop.Send(b, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled { get { return enabled_ && gameObject.activeInHierarchy; } }
    }
}

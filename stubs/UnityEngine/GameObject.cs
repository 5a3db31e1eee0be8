// Stand-in for the game engine (not the engine itself): scene objects and their components.
// Awake runs on an object's first activation, so a host fills fields before activating.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Only a RectTransform entry is used, to pick the transform type; Unity adds every
            // listed component, while here the rest are ignored.
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);
            Scene.Objects.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            _activeSelf = value;
            // Only Awake is sent; Unity also sends OnEnable and OnDisable, which this stub never
            // calls.
            Scene.Awake(this);
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            Attach(component);
            Scene.Awake(this);
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            _components.Add(component);
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Includes this object; only objects active in the hierarchy are searched.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            if (activeInHierarchy)
            {
                Collect(this, found);
            }
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, List<T> found)
        {
            found.AddRange(go._components.OfType<T>());
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.activeSelf)
                {
                    Collect(child.gameObject, found);
                }
            }
        }

        /// <summary>
        /// Includes this object, then each parent in turn.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain flag; setting it in Unity also sends OnEnable or OnDisable.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _started;
    }
}

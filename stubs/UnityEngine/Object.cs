// Stand-in for the game engine (not the engine itself): the base of every engine object, with
// destruction that makes an object equal to null, and Instantiate cloning a whole hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;

        public string name { get; set; }

        public override string ToString() => $"{name} ({GetType().FullName})";

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// A destroyed object compares equal to null, as in the engine.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a._destroyed;
            bool bNull = b is null || b._destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Destroys at once here, not at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) => DestroyImmediate(obj);

        /// <summary>
        /// Sends no OnDisable or OnDestroy, unlike Unity; a Transform is just removed from its
        /// object here, while Unity will not destroy a Transform.
        /// </summary>
        public static void DestroyImmediate(Object obj)
        {
            obj._destroyed = true;
            if (obj is GameObject go)
            {
                go.transform.SetParent(null, false);
                Scene.Objects.Remove(go);
                foreach (var component in go._components)
                {
                    component._destroyed = true;
                }
                foreach (Transform child in go.transform.Cast<Transform>().ToList())
                {
                    DestroyImmediate(child.gameObject);
                }
            }
            else if (obj is Component component)
            {
                component.gameObject._components.Remove(component);
            }
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Scene.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o._components).OfType<T>().ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, true);

        /// <summary>
        /// Clones the original's whole hierarchy: each component is made anew and gets the
        /// original's serialized fields, with references into the hierarchy pointed at the clone.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = Clone(source, null, map);
            clone.name += "(Clone)";
            clone.transform.localPosition = source.transform.position;
            clone.transform.localRotation = source.transform.rotation;
            clone.transform.localScale = source.transform.lossyScale;
            foreach (var pair in map)
            {
                if (pair.Key is Behaviour behaviour)
                {
                    ((Behaviour)pair.Value).enabled = behaviour.enabled;
                    CopyFields(behaviour, pair.Value, map);
                }
                else if (pair.Key is RectTransform rect)
                {
                    var copy = (RectTransform)pair.Value;
                    copy.anchorMin = rect.anchorMin;
                    copy.anchorMax = rect.anchorMax;
                    copy.sizeDelta = rect.sizeDelta;
                }
            }
            clone.transform.SetParent(parent, instantiateInWorldSpace);
            clone.SetActive(source.activeSelf);
            return (T)map[original];
        }

        private static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            // The root stays inactive until its fields are filled, so no Awake sees them empty.
            clone._activeSelf = parent != null && source.activeSelf;
            clone.transform.SetParent(parent, false);
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localRotation = source.transform.localRotation;
            clone.transform.localScale = source.transform.localScale;
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (var component in source._components.Where(c => !(c is Transform)))
            {
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.Attach(copy);
                map[component] = copy;
            }
            foreach (Transform child in source.transform)
            {
                Clone(child.gameObject, clone.transform, map);
            }
            return clone;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type.Assembly != typeof(Object).Assembly; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Public fields marked NonSerialized are copied here too, unlike Unity, which
                    // leaves them at their defaults in the clone.
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                    {
                        field.SetValue(to, CloneValue(field.GetValue(from), map));
                    }
                }
            }
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj)
            {
                return map.TryGetValue(obj, out var mapped) ? mapped : obj;
            }
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CloneValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            // Any other value is shared, not copied: a List or a serializable class instance in a
            // field ends up as the same object in both, where Unity's Instantiate gives the clone
            // its own copy.
            return value;
        }
    }
}

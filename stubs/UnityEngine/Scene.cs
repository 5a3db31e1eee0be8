// Stand-in for the game engine (not the engine itself), the host's part: the live objects, the
// frame loop (Awake, Start, a coroutine Start, Update) and filling serialized fields as a scene
// load does. Nothing here is engine API that the scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Scene
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<(MonoBehaviour owner, IEnumerator routine, int frame)> _coroutines = new List<(MonoBehaviour, IEnumerator, int)>();
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>
        /// Runs one frame: Start for behaviours not yet started, Update for all, then coroutines
        /// that yielded in an earlier frame.
        /// </summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.frameCount++;
            Input.NextFrame();
            var behaviours = Objects.SelectMany(o => o._components).OfType<MonoBehaviour>().ToList();
            foreach (var behaviour in behaviours.Where(b => Runs(b) && !b._started))
            {
                behaviour._started = true;
                Call(behaviour, "Start");
            }
            foreach (var behaviour in behaviours.Where(Runs))
            {
                Call(behaviour, "Update");
            }
            foreach (var coroutine in _coroutines.Where(c => c.frame < Time.frameCount).ToList())
            {
                if (coroutine.owner == null || !coroutine.owner.gameObject.activeInHierarchy || !coroutine.routine.MoveNext())
                {
                    _coroutines.Remove(coroutine);
                }
            }
        }

        /// <summary>
        /// Destroys every object, as loading a new scene does.
        /// </summary>
        public static void Clear()
        {
            foreach (var go in Objects.Where(o => o.transform.parent == null).ToList())
            {
                Object.DestroyImmediate(go);
            }
            _coroutines.Clear();
        }

        /// <summary>
        /// Sets serialized fields by name, private ones of base classes too, as a scene load does.
        /// </summary>
        public static T Set<T>(T target, params (string field, object value)[] fields)
        {
            foreach (var (field, value) in fields)
            {
                FieldInfo info = null;
                for (Type type = target.GetType(); info == null; type = type.BaseType ?? throw new MissingFieldException(target.GetType().Name, field))
                {
                    info = type.GetField(field, Members);
                }
                info.SetValue(target, value);
            }
            return target;
        }

        internal static void Awake(GameObject go)
        {
            if (go == null || !go.activeInHierarchy)
            {
                return;
            }
            foreach (var behaviour in go._components.OfType<MonoBehaviour>().Where(b => !b._awoken).ToList())
            {
                behaviour._awoken = true;
                Call(behaviour, "Awake");
            }
            foreach (Transform child in go.transform.Cast<Transform>().ToList())
            {
                Awake(child.gameObject);
            }
        }

        private static bool Runs(MonoBehaviour behaviour) => behaviour != null && behaviour.enabled && behaviour.gameObject.activeInHierarchy;

        private static void Call(MonoBehaviour behaviour, string message)
        {
            for (Type type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(message, Members, Type.EmptyTypes);
                if (method != null)
                {
                    if (method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null) is IEnumerator routine && routine.MoveNext())
                    {
                        _coroutines.Add((behaviour, routine, Time.frameCount));
                    }
                    return;
                }
            }
        }
    }
}

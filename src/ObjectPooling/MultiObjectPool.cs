/*
 * Pools instances per prefab, each in its own stack of free objects. GetInstance takes an instance
 * through TakeInstance and wraps it in an Item that remembers its prefab, so Item.Return pushes it
 * back onto the same stack. Instances are activated when taken, and deactivated and moved back
 * under the pool's parent when returned. A null prefab uses a separate stack of placeholder
 * objects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Norvonor.LPEngine.ObjectPooling
{
    /// <summary>
    /// Keeps a free list of instances per prefab, so spawned objects are reused instead of made
    /// anew. A null prefab gives an empty placeholder object, pooled the same way.
    /// </summary>
    public class MultiObjectPool
    {
        /// <summary>
        /// One instance taken from the pool; Return hands it back.
        /// </summary>
        public class Item
        {
            private readonly MultiObjectPool _pool;
            private readonly GameObject _prefab;
            private readonly GameObject _instance;

            public Item(MultiObjectPool pool, GameObject prefab, GameObject instance)
            {
                _pool = pool;
                _prefab = prefab;
                _instance = instance;
            }

            public GameObject Instance
            {
                get { return _instance; }
            }

            public void Return()
            {
                // The remembered prefab picks the stack; a null prefab goes back to the
                // placeholder stack.
                _pool.Return(_prefab, _instance);
            }
        }

        /// <summary>
        /// An item taken for a component prefab, with the instance's component at hand.
        /// </summary>
        public class Item<T> : Item where T : Component
        {
            private readonly T _instanceT;

            public Item(MultiObjectPool pool, GameObject prefab, GameObject instance) : base(pool, prefab, instance)
            {
                // The component is looked up once, when the item is created.
                _instanceT = instance.GetComponent<T>();
            }

            public T IntanceT
            {
                get { return _instanceT; }
            }
        }

        private readonly Transform _parent;
        /// <summary>
        /// Keyed by prefab reference, so each prefab has its own free stack.
        /// </summary>
        private readonly Dictionary<GameObject, Stack<GameObject>> _freeInstances = new Dictionary<GameObject, Stack<GameObject>>();
        private readonly Stack<GameObject> _freePlaceholders = new Stack<GameObject>();

        public MultiObjectPool(Transform parent)
        {
            _parent = parent;
        }

        public Item GetInstance(GameObject prefab)
        {
            return new Item(this, prefab, TakeInstance(prefab));
        }

        public Item<T> GetInstance<T>(T prefab) where T : Component
        {
            return new Item<T>(this, prefab.gameObject, TakeInstance(prefab.gameObject));
        }

        private GameObject TakeInstance(GameObject prefab)
        {
            Stack<GameObject> free = FreeList(prefab);
            GameObject instance;
            if (free.Count > 0)
            {
                // The stack is last in, first out: the most recently returned instance is reused
                // first.
                instance = free.Pop();
            }
            else if (prefab == null)
            {
                instance = new GameObject("Placeholder");
                instance.transform.SetParent(_parent);
            }
            else
            {
                // worldPositionStays is false, so the copy keeps the prefab's local position,
                // rotation and scale under the pool's parent.
                instance = Object.Instantiate(prefab, _parent, false);
            }
            // Every path activates the instance, whether it is reused, a new placeholder or a new
            // copy.
            instance.SetActive(true);
            return instance;
        }

        private void Return(GameObject prefab, GameObject instance)
        {
            instance.SetActive(false);
            // Users may move an instance elsewhere (SpawnArea.SpawnInto parents it to the area),
            // so returning brings it back under the pool's parent.
            instance.transform.SetParent(_parent);
            FreeList(prefab).Push(instance);
        }

        private Stack<GameObject> FreeList(GameObject prefab)
        {
            // A Dictionary cannot take a null key, so placeholders are kept in their own stack.
            if (prefab == null)
            {
                return _freePlaceholders;
            }
            // A prefab's stack is created the first time it is taken or returned.
            if (!_freeInstances.ContainsKey(prefab))
            {
                _freeInstances.Add(prefab, new Stack<GameObject>());
            }
            return _freeInstances[prefab];
        }
    }
}

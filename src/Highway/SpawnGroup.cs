/*
 * A weighted group of weighted entries, each a prefab with ranges for a random uniform scale and
 * yaw. GetRandomItems turns a capacity into an entry count using a density drawn from its range,
 * and GetTransitionItems splits a capacity between two groups by a ratio.
 */
using System.Collections.Generic;
using UnityEngine;
using Norvonor.LPEngine.Utilities;

namespace Norvonor.LPEngine.Highway
{
    public class SpawnGroup : MonoBehaviour, IWeighted
    {

        [SerializeField]
        private Vector2 _densityRange = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// A new value is drawn on each read, so each GetRandomItems call can use a different
        /// density.
        /// </summary>
        public float Density { get { return _densityRange.GetRandomBetween(); } }

        [SerializeField]
        private int _weight = 1;
        public int Weight
        {
            get{ return _weight; }
        }

        [System.Serializable]
        public class SpawnGroupItem : IWeighted
        {
            [SerializeField]
            private int _weight = 1;
            public int Weight
            {
                get { return _weight; }
            }

            [Header("Random Transforms")]
            [SerializeField]
            private Vector2 _scaleRange = new Vector2(1, 1);
            [SerializeField]
            private Vector2 _rotationRange = new Vector2(0, 360);

            [SerializeField]
            private GameObject _spwanObject;
            public GameObject Item
            {
                get { return _spwanObject; }
            }

            public void ApplyRandomScaleAndRotation(GameObject instance)
            {
                instance.transform.localScale = Vector3.one * _scaleRange.GetRandomBetween();

                // Only yaw is randomised, and it is written to the world rotation, replacing any
                // rotation the instance had.
                Quaternion randomRotation = Quaternion.Euler(new Vector3(
                    0,
                    _rotationRange.GetRandomBetween(),
                    0
                    ));

                instance.transform.rotation = randomRotation;
            }

        }

        [SerializeField]
        private SpawnGroupItem[] _spawnableItems;

        public SpawnGroupItem[] GetRandomItems(int maxItems)
        {
            // The product is truncated: capacity 7 at density 0.5 gives 3 entries, and each slot
            // gets its own weighted pick.
            int randomItemCount = (int)(maxItems * Density);
            SpawnGroupItem[] randomItems = new SpawnGroupItem[randomItemCount];
            for (int i = 0; i < randomItemCount; i++)
            {
                randomItems[i] = GetRandomItem();
            }
            return randomItems;
        }

        public SpawnGroupItem GetRandomItem()
        {
            return _spawnableItems.GetWeightedRandom();
        }

        public static SpawnGroupItem[] GetTransitionItems(int maxItems, SpawnGroup a, SpawnGroup b, float t)
        {
            List<SpawnGroupItem> randomList = new List<SpawnGroupItem>(maxItems);
            // Capacity 10 at t 0.25 gives b 2 slots and a 8. Each group then applies its own
            // density, so the result can be shorter than maxItems.
            int bRange = (int)(maxItems * t);
            int aRange = maxItems - bRange;
            randomList.AddRange(a.GetRandomItems(aRange));
            randomList.AddRange(b.GetRandomItems(bRange));
            return randomList.ToArray();
        }


    }
}

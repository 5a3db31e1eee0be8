using UnityEngine;

namespace Norvonor.LPEngine.Utilities
{
    /// <summary>
    /// Small helpers on arrays and vectors.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Picks one element with probability of its weight over the sum of all weights.
        /// </summary>
        public static T GetWeightedRandom<T>(this T[] items) where T : IWeighted
        {
            int totalWeight = 0;
            foreach (T item in items)
            {
                totalWeight += item.Weight;
            }

            int pick = Random.Range(0, totalWeight);
            foreach (T item in items)
            {
                pick -= item.Weight;
                if (pick < 0)
                {
                    return item;
                }
            }
            return default(T);
        }

        /// <summary>
        /// A random value between x and y.
        /// </summary>
        public static float GetRandomBetween(this Vector2 range)
        {
            return Random.Range(range.x, range.y);
        }

        /// <summary>
        /// The vector flattened onto the ground plane, with y set to 0.
        /// </summary>
        public static Vector3 XOZ(this Vector3 vector)
        {
            return new Vector3(vector.x, 0, vector.z);
        }
    }
}

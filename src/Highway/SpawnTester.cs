using System.Collections.Generic;
using UnityEngine;

using Norvonor.LPEngine.Utilities;

namespace Norvonor.LPEngine.Highway
{
    /// <summary>
    /// Component to Place Spawns in the Scene Without Building Actual Levels.
    /// </summary>
    public class SpawnTester : MonoBehaviour
    {
        /// <summary>
        /// The Generator To Preview
        /// </summary>
        [SerializeField]
        private SpawnGroup _group;
        public SpawnGroup Group
        {
            get{ return _group; }
            set { _group = value; }
        }

        /// <summary>
        /// The Area To Show What Actual Layout/Density Would Look Like.
        /// </summary>
        [SerializeField]
        private SpawnArea _area;

        /// <summary>
        /// An Objet to Hold Preview Spawns, To be Cleared by the Clear button.
        /// </summary>
        [SerializeField]
        private Transform _tempParent;

        /// <summary>
        /// All three references are required; preview actions refuse to run without them.
        /// </summary>
        public bool IsSetUp()
        {
            return _group != null && _area != null && _tempParent != null;
        }

        /// <summary>
        /// Clears the Area, then fills it again with new random Objects
        /// </summary>
        public void RefreshArea()
        {
            if (!IsSetUp())
            {
                Debug.LogWarning("Tester Isn't Set Up.");
                return;
            }
            ClearTempParent();
            FillSpawnArea();
        }

        /// <summary>
        /// Clears the area of Objects (deletes Instances of previews from scene)
        /// </summary>
        public void ClearArea()
        {
            if (!IsSetUp())
            {
                Debug.LogWarning("Tester Isn't Set Up.");
                return;
            }
            ClearTempParent();
        }

        private void ClearTempParent()
        {
            // The children are copied to a list first because destroying them while iterating the
            // transform would change the collection being walked.
            List<Transform> children = new List<Transform>(_tempParent.childCount);
            foreach (Transform child in _tempParent)
            {
                children.Add(child);
            }
            foreach (Transform child in children)
            {
                // DestroyImmediate is used because this runs from editor buttons, where deferred
                // destruction would not happen outside play mode.
                DestroyImmediate(child.gameObject);
            }
        }

        private void FillSpawnArea()
        {
            // Uses the debug capacity and debug fill of the area so previews are laid out the same
            // way without a running pool.
            int maxCapacity = _area.DebugMaxCapacity();

            SpawnGroup.SpawnGroupItem[] groupItems = _group.GetRandomItems(maxCapacity);

            List<GameObject> instances = new List<GameObject>();
            foreach (var randomGroupItem in groupItems)
            {
                // An entry without a prefab is kept out of the area, as the runtime spawn path
                // does; passing true keeps the prefab's world placement under the temporary parent.
                if (randomGroupItem.Item == null)
                {
                    continue;
                }
                GameObject instance = Instantiate(randomGroupItem.Item, _tempParent, true);
                randomGroupItem.ApplyRandomScaleAndRotation(instance);
                instances.Add(instance);
            }

            _area.DebugSpawnInto(instances.ToArray());
        }
    }
}

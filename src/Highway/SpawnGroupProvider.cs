/*
 * Supplies SpawnController with a chunk prefab and a spawn group through one abstract contract.
 * The random provider makes its own weighted pick on each call. The transition provider steps
 * through an ordered list of sets over time, and advances only once the current set has handed out
 * a group.
 */
using UnityEngine;
using Norvonor.LPEngine.Utilities;

namespace Norvonor.LPEngine.Highway
{
    /// <summary>
    /// Base provider, to build specific functionality upon.
    /// </summary>
    public abstract class BaseSpawnGroupProvider : MonoBehaviour, IKeyed
    {
        [SerializeField]
        private string _key;
        public string Key
        {
            get{ return _key; }
        }

        public abstract SpawnChunk GetSpawnChunk();
        public abstract SpawnGroup GetSpawnGroup();
    }

    /// <summary>
    /// Basic Provider for Weighted Random Spawns
    /// </summary>
    public class RandomSpawnGroupProvider : BaseSpawnGroupProvider
    {
        [SerializeField]
        private SpawnChunk[] _chunks;

        [SerializeField]
        private SpawnGroup[] _spawnGroups;

        public override SpawnChunk GetSpawnChunk()
        {
            return _chunks.GetWeightedRandom();
        }

        public override SpawnGroup GetSpawnGroup()
        {
            return _spawnGroups.GetWeightedRandom();
        }
    }

    /// <summary>
    /// Provider for Organized/Controlled Spawn Groups.
    /// </summary>
    public class TransitionSpawnGroupProvider : BaseSpawnGroupProvider
    {
        [System.Serializable]
        public class SpawnGroupTransitionGroup
        {
            /// <summary>
            /// Set by GetSpawnGroup, not by GetSpawnChunk, and never cleared.
            /// </summary>
            public bool UsedFlag;
            /// <summary>
            /// Compared with the provider's total running time, not with the time the previous set
            /// became active.
            /// </summary>
            public float StartTime;
            public SpawnChunk[] Chunks;
            public SpawnGroup[] Groups;
        }

        [SerializeField]
        private SpawnGroupTransitionGroup[] _transitionGroups;

        private int _activeGroupIndex;
        private float _transitionTimer;

        private void Awake()
        {
            if (_transitionGroups.Length == 0)
            {
                Debug.LogError("No Transition Groups!");
            }
        }

        private void Update()
        {
            _transitionTimer += Time.deltaTime;

            // Advances at most one set per frame and stops at the last set, which then stays
            // active. With start times 0, 10 and 25, set 1 takes over once time passes 10 and set
            // 0 has given out a group.
            if (_activeGroupIndex < _transitionGroups.Length - 1)
            {
                var currentGroup = _transitionGroups[_activeGroupIndex];
                var nextGroup = _transitionGroups[_activeGroupIndex + 1];
                if (currentGroup.UsedFlag)
                {
                    if (_transitionTimer > nextGroup.StartTime)
                    {
                        _activeGroupIndex++;
                    }
                }
            }
        }

        public override SpawnChunk GetSpawnChunk()
        {
            // The index reaches the array length only when the array is empty, the case Awake
            // reports.
            if (_activeGroupIndex < _transitionGroups.Length)
            {
                return _transitionGroups[_activeGroupIndex].Chunks.GetWeightedRandom();
            }
            return null;
        }

        public override SpawnGroup GetSpawnGroup()
        {
            if (_activeGroupIndex < _transitionGroups.Length)
            {
                _transitionGroups[_activeGroupIndex].UsedFlag = true;
                return _transitionGroups[_activeGroupIndex].Groups.GetWeightedRandom();
            }
            return null;
        }
    }
}

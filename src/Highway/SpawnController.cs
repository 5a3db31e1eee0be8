/*
 * Scrolls a chain of pooled SpawnChunk instances from the spawn marker toward the despawn marker
 * by moving one shared parent each frame. Start waits a frame, measures the marker distance, lays
 * chunks end to end until it is covered, then shifts the parent forward. Update retires the oldest
 * chunk once it is far enough from the spawn marker and adds a replacement at the tail.
 * DoSpawnChunk asks the provider for a chunk and then a group, and joins each new chunk to the
 * previous one's connection point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Norvonor.LPEngine.ObjectPooling;

namespace Norvonor.LPEngine.Highway
{
    public class SpawnController : MonoBehaviour
    {

        [SerializeField]
        private BaseSpawnGroupProvider _spawnGroupProvider;
        public BaseSpawnGroupProvider SpawnGroupProvider
        {
            get{ return _spawnGroupProvider; }
            set { _spawnGroupProvider = value; }
        }

        [SerializeField]
        private float _moveSpeed;

        [SerializeField]
        private Transform _spawnMarker;
        [SerializeField]
        private Transform _despawnMarker;

        private MultiObjectPool _objectPool;

        // Distance of Spawn To Despawn;
        private float _despawnDistance;
        private Vector3 _moveDirection;

        private GameObject _poolParent;
        private SpawnChunk _mostRecentChunk;

        private Transform _chunkParent;
        private Quaternion _chunkAlignment;

        private List<MultiObjectPool.Item<SpawnChunk>> _activeChunks;

        private bool _isInitialzed;

        private IEnumerator Start()
        {
            //Wait 'Awake' / Let's the debug gizmo update.
            yield return 0;

            // Without both markers there is no direction or distance, so the component disables
            // itself and Update never runs.
            if (_despawnMarker == null || _spawnMarker == null)
            {
                enabled = false;
                yield break;
            }

            _activeChunks = new List<MultiObjectPool.Item<SpawnChunk>>(4);

            _chunkParent = new GameObject("CHUNK_PARENT").transform;
            _chunkParent.SetParent(transform);

            _poolParent = new GameObject("POOL_PARENT");
            _poolParent.transform.SetParent(transform);

            _objectPool = new MultiObjectPool(_poolParent.transform);

            _moveDirection = (_despawnMarker.position - _spawnMarker.position);
            _despawnDistance = _moveDirection.magnitude;
            _moveDirection = _moveDirection.normalized;

            float distanceCovered = 0;
            bool hasSpawnedFirstChunk = false;

            // The first chunk's length is not added, so the chunks after it must cover the
            // distance. For example, distance 25 with 10-unit chunks spawns four chunks and covers
            // 30.
            while (distanceCovered < _despawnDistance)
            {
                DoSpawnChunk();
                if (hasSpawnedFirstChunk)
                {
                    distanceCovered += _mostRecentChunk.ChunkLength;
                }
                hasSpawnedFirstChunk = true;
            }

            _chunkParent.position += _moveDirection * distanceCovered;

            _isInitialzed = true;
        }

        private void Update()
        {
            if (!_isInitialzed) return;

            _chunkParent.position += _moveDirection * (_moveSpeed * Time.deltaTime);

            var chunkItem = _activeChunks[0];
            var chunkT = chunkItem.IntanceT;

            // Only the oldest chunk is tested, at most one per frame, and the threshold adds its
            // own length, so it travels that far beyond the despawn distance before it is retired.
            if ((chunkT.transform.position - _spawnMarker.position).magnitude >= (_despawnDistance + chunkT.ChunkLength))
            {
                _activeChunks.RemoveAt(0);

                // The chunk returns its contents first, then goes back to the pool itself, and a
                // new chunk is added at the tail.
                chunkT.OnDespawn();
                chunkItem.Return();
                DoSpawnChunk();
            }
        }

        public void DoSpawnChunk()
        {
            var spawnChunkPrefab = _spawnGroupProvider.GetSpawnChunk(); 

            var chunkItem = _objectPool.GetInstance(spawnChunkPrefab);
            var chunkT = chunkItem.IntanceT;

            chunkT.transform.SetParent(_chunkParent);

            var availableGroup = _spawnGroupProvider.GetSpawnGroup();
            chunkT.OnSpawn(availableGroup, _objectPool);

            // The first chunk is placed at the spawn marker and each later one at the previous
            // chunk's connection point.
            var previousPosition = _mostRecentChunk != null ? _mostRecentChunk.ConnectionPosition : _spawnMarker.position;
            chunkT.SetPosition(previousPosition);
            chunkT.SetRotation(_moveDirection);

            _activeChunks.Add(chunkItem);
            _mostRecentChunk = chunkT;
        }
    }
}

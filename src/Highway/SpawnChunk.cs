/*
 * A pooled segment that fills its spawn areas from a spawn group, then places and turns itself so
 * it joins the chain. SpawnController calls OnSpawn, SetPosition and SetRotation in that order,
 * and reads ConnectionPosition so the next segment's origin lands on this one's connection point.
 * OnDespawn hands back the pooled items before the segment itself returns to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using Norvonor.LPEngine.ObjectPooling;
using Norvonor.LPEngine.Utilities;

namespace Norvonor.LPEngine.Highway
{
    public class SpawnChunk : MonoBehaviour, IWeighted
    {
        [SerializeField]
        private SpawnArea[] _areas;

        [SerializeField]
        private Transform _originPoint;
        [SerializeField]
        private Transform _connectionPoint;

        [SerializeField]
        private int _weight = 100;
        public int Weight
        {
            get { return _weight; }
        }

        public Vector3 ConnectionPosition
        {
            get
            {
                return _connectionPoint.position;
            }
        }

        public float ChunkLength
        {
            get
            {
                // Straight-line distance, not a path length: origin (0,0,0) and connection
                // (0,0,-10) give 10.
                return (_originPoint.position - _connectionPoint.position).magnitude;
            }
        }

        private MultiObjectPool _pool;
        private List<MultiObjectPool.Item> _spawnedPoolItems = new List<MultiObjectPool.Item>();

        private Vector3 _originOffset;

        public void SetPosition(Vector3 position)
        {
            // The offset is taken fresh on each call, so the origin point, not the pivot, lands on
            // position: pivot (0,0,0) with origin (0,0,-2) and position (5,0,0) puts the pivot at
            // (5,0,2).
            _originOffset = transform.position - _originPoint.position;
            transform.position = (position + _originOffset);
        }

        public void SetRotation(Vector3 movement)
        {
            // Yaw is measured between the XOZ forms of the connection-to-origin vector and the
            // movement, and the turn pivots on the origin point, so the placement from SetPosition
            // holds.
            float yawAngle = Vector3.SignedAngle(
                (_originPoint.position - _connectionPoint.position).XOZ(),
                movement.XOZ(),
                Vector3.up
                );
            transform.RotateAround(_originPoint.position, Vector3.up, yawAngle);

            // The vector is recomputed after the yaw turn, and the pitch then tilts it about the
            // origin's right axis to match the vertical part of movement.
            var nextOrigin = _originPoint.position - _connectionPoint.position;
            float pitchAngle = Vector3.SignedAngle(
                nextOrigin,
                movement,
                _originPoint.right);
            transform.RotateAround(_originPoint.position, _originPoint.right, pitchAngle);

        }

        public virtual void OnSpawn(SpawnGroup spawnGroup, MultiObjectPool pool)
        {
            _pool = pool;

            foreach (SpawnArea area in _areas)
            {
                int maxCapacity = area.MaxCapacity;
                SpawnGroup.SpawnGroupItem[] groupItems = spawnGroup.GetRandomItems(maxCapacity);
                List<GameObject> instances = new List<GameObject>(maxCapacity);
                foreach (var randomGroupItem in groupItems)
                {
                    var spawnItem = pool.GetInstance(randomGroupItem.Item);
                    randomGroupItem.ApplyRandomScaleAndRotation(spawnItem.Instance);

                    // Only entries with a prefab reach SpawnInto, yet every pooled item is still
                    // tracked so OnDespawn returns it.
                    if (randomGroupItem.Item != null)
                    {
                        instances.Add(spawnItem.Instance);
                    }

                    _spawnedPoolItems.Add(spawnItem);
                }

                area.SpawnInto(instances.ToArray());
            }

        }

        public void OnDespawn()
        {
            foreach (var item in _spawnedPoolItems)
            {
                item.Return();
            }

            // The list is cleared so a segment reused from the pool starts its next OnSpawn empty.
            _spawnedPoolItems.Clear();
        }
    }
}

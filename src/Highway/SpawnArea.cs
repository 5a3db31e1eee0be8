using UnityEngine;

namespace Norvonor.LPEngine.Highway
{
    /// <summary>
    /// A rectangle on the area's local X/Z, split into cells of a set spacing; each spawned object
    /// takes the centre of a distinct, randomly chosen cell.
    /// </summary>
    public class SpawnArea : MonoBehaviour
    {
        [SerializeField]
        private Vector2 _size = new Vector2(10, 10);

        [SerializeField]
        private float _cellSpacing = 2;

        private int _columns;
        private int _rows;

        /// <summary>
        /// Number of cells, worked out once when the area wakes.
        /// </summary>
        public int MaxCapacity
        {
            get { return _columns * _rows; }
        }

        private void Awake()
        {
            _columns = ColumnCount();
            _rows = RowCount();
        }

        public void SpawnInto(GameObject[] instances)
        {
            PlaceInCells(instances, _columns, _rows, true);
        }

        /// <summary>
        /// Same as MaxCapacity without the state kept at wake, so it works before Awake.
        /// </summary>
        public int DebugMaxCapacity()
        {
            return ColumnCount() * RowCount();
        }

        /// <summary>
        /// Same as SpawnInto without the state kept at wake, so it works before Awake; previews
        /// keep their parent, so whoever made them can clear them.
        /// </summary>
        public void DebugSpawnInto(GameObject[] instances)
        {
            PlaceInCells(instances, ColumnCount(), RowCount(), false);
        }

        private int ColumnCount()
        {
            return (int)(_size.x / _cellSpacing);
        }

        private int RowCount()
        {
            return (int)(_size.y / _cellSpacing);
        }

        private void PlaceInCells(GameObject[] instances, int columns, int rows, bool parentToArea)
        {
            // A partial shuffle of the cell indices hands each instance a distinct random cell.
            int[] cells = new int[columns * rows];
            for (int i = 0; i < cells.Length; i++)
            {
                cells[i] = i;
            }

            for (int i = 0; i < instances.Length && i < cells.Length; i++)
            {
                int pick = Random.Range(i, cells.Length);
                int cell = cells[pick];
                cells[pick] = cells[i];

                // Parenting keeps the instance's world rotation and scale.
                Transform instance = instances[i].transform;
                if (parentToArea)
                {
                    instance.SetParent(transform, true);
                }
                instance.position = transform.TransformPoint(new Vector3(
                    (cell % columns + 0.5f) * _cellSpacing - _size.x / 2,
                    0,
                    (cell / columns + 0.5f) * _cellSpacing - _size.y / 2));
            }
        }
    }
}

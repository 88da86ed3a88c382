/*
 * A 12 by 12 grid of cell records, built on demand, that tracks which tiles are occupied.
 * Data_Cell holds a cell's world position, coordinates, occupied flag and unique ID. GridTile maps
 * world or cell positions through the Unity Grid to these records. It returns null outside 0 to 11
 * on either axis, and also before Awake or after OnDestroy. Records live in a static dictionary
 * that OnDestroy clears.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zensator.DinoBlock
{
    public class Data_Cell
    {
        /// <summary>
        /// Static counter that gives each new Data_Cell the next ID. It is never reset, so IDs stay
        /// unique across grid rebuilds.
        /// </summary>
        static private int _cell_uid = 0;

        public Vector3 _pos;
        public Vector3Int _cell_pos;
        public int _cell_flag;
        public int CellID { get; private set; } = _cell_uid++;

        public int Line => _cell_pos.y;
        public int CellIndex => _cell_pos.x;
        public bool IsEmpty = true;
        public eBlockType _type;


        public Data_Cell(in Vector3 pos, in Vector3Int cell_pos) {
            _pos = pos;
            _cell_pos = cell_pos;
        }

        /// <summary>
        /// Checks only the four diagonal positions one unit away on x and z. It returns the empty,
        /// in-grid one nearest targetPos, or null if there is none; on a tie the earlier one in the
        /// list wins.
        /// </summary>
        public Data_Cell GetNearNeighborCell(Vector3 targetPos) {
            Vector3[] _poss = new Vector3[4]
            {
                _pos + new Vector3(-1, 0, 1),
                _pos + new Vector3(1, 0, 1),
                _pos + new Vector3(1, 0, -1),
                _pos + new Vector3(-1, 0, -1),
            };

            Data_Cell result = null;
            float min_dis = float.MaxValue;

            for (int i = 0; i < _poss.Length; i++) {
                Data_Cell data = GridTile.GetGridInfo(_poss[i]);

                if (null == data)
                    continue;

                if (false == data.IsEmpty)
                    continue;

                float sqr_dis = (data._pos - targetPos).sqrMagnitude;
                if (sqr_dis < min_dis) {
                    min_dis = sqr_dis;
                    result = data;
                }
            }

            return result;
        }
    }

    [RequireComponent(typeof(Grid))]
    public class GridTile : MonoBehaviour {
        public static GridTile Instance;

        private static Dictionary<Vector3Int, Data_Cell> _grid_infos = new Dictionary<Vector3Int, Data_Cell>();

        private static Grid _grid;
        public static Grid Grid => _grid;

        public const int CELL_HEIGHT_COUNT = 12;
        public const int CELL_WIDTH_COUNT = 12;

        private void Awake() {
            Instance = this;
            _grid = GetComponent<Grid>();
        }

        private void OnDestroy() {
            Instance = null;
            _grid = null;
            _grid_infos.Clear();
        }

        public static Data_Cell GetOrMakeCellInfo(in Vector3Int cell_pos) {
            if (false == _grid_infos.TryGetValue(cell_pos, out Data_Cell result)) {
                // The stored position uses cell x as world x and cell y as world z, one unit per
                // cell, with y 0.
                Vector3 world_pos = new Vector3(cell_pos.x * 1f, 0.0f, cell_pos.y * 1f);
                _grid_infos[cell_pos] = result = new Data_Cell(in world_pos, in cell_pos);
            }
            return result;
        }

        public static bool MoveOutCellInfo(in Data_Cell[] cells) {
            #region Param Verifier
            // An empty array returns false. Otherwise every cell is marked empty and its ID is
            // logged.
            if (0 == cells.Length)
                return false;
            #endregion

            foreach (var cell in cells) {
                JLogger.ColorWrite(eLogColor.GREEN, string.Format("타일 해지(ID) : {0}", cell.CellID));
                cell.IsEmpty = true;
            }

            return true;
        }

        static private Data_Cell GetGridInfo_impl(in Vector3 pos) {
            var cell_pos = _grid.WorldToCell(pos);
            #region Param Verifier
            // Valid cells are 0 to 11 inclusive on each axis; a position that maps to (12, 3)
            // returns null.
            if (cell_pos.x < 0 || cell_pos.x > CELL_HEIGHT_COUNT - 1 || cell_pos.y < 0 || cell_pos.y > CELL_WIDTH_COUNT - 1)
                return null;
            #endregion
            return GetOrMakeCellInfo(in cell_pos);
        }

        static private Data_Cell GetGridInfo_impl(in Vector3Int cell_pos) {
            #region Param Verifier
            if (cell_pos.x < 0 || cell_pos.x > CELL_HEIGHT_COUNT - 1 || cell_pos.y < 0 || cell_pos.y > CELL_WIDTH_COUNT - 1)
                return null;
            #endregion
            return GetOrMakeCellInfo(in cell_pos);
        }

        public static Data_Cell GetGridInfo(Vector3 pos) {
            #region Param Verifier
            if (null == _grid)
                return null;
            #endregion
            return GetGridInfo_impl(in pos);
        }

        public static Data_Cell GetGridInfo(Vector3Int pos) {
            #region Param Verifier
            if (null == _grid)
                return null;
            #endregion
            return GetGridInfo_impl(in pos);
        }

    }
}

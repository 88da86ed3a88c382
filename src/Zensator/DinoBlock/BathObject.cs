/*
 * Places a piece that fills cell_count grid cells in a row along its own right axis, starting at
 * its pivot cell. Awake stretches the second child mesh to that length. SetCell marks the cells
 * under the piece as occupied, BeginMove frees them while it is dragged, and IsCheckRange tests a
 * drop spot. OnClick_Object shows the shared GlobalButton with rotate and roll-back actions.
 * Rotating frees the trailing cells and tries up to three quarter turns; if none fits, it puts
 * back the old rotation and marks the cells occupied again.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace Zensator.DinoBlock
{
    public class BathObject : MonoBehaviour
    {
        public DbListItem_DragFurniture listItem;

        public int cell_count;

        protected bool _is_move;
        protected Vector3 _orl_pos;
        protected Data_Cell[] _cells;

        public virtual void Awake() {
            // Only multi-cell pieces are stretched. For cell_count 3 the child moves to local x 1
            // and scales to 3, so it spans x -0.5 to 2.5 over cells 0 to 2, and the texture scale
            // of 3 repeats it once per cell.
            if (1 < cell_count) {
                var tm = transform.GetChild(1);
                var renderer = tm.GetComponent<MeshRenderer>();
                Material mat = Instantiate(renderer.material);
                tm.localPosition = new Vector3((cell_count - 1) * 0.5f, 0, 0);
                tm.localScale = new Vector3(cell_count, 1, 1);
                mat.mainTextureScale = new Vector2(cell_count, 1);

                renderer.material = mat;
            }

            // Slots start null until SetCell fills them; BeginMove treats a null slot 0 as holding
            // no cells.
            _cells = new Data_Cell[cell_count];
        }

        /// <summary>
        /// Each cell is found at the pivot plus i whole units along transform.right. GetGridInfo
        /// gives null off the grid, so the spot should already have passed IsCheckRange.
        /// </summary>
        public virtual void SetCell() {
            //첫번째 타일 캐싱
            _cells[0] = GridTile.GetGridInfo(transform.position);
            _cells[0].IsEmpty = false;
            // A one-cell piece logs its cell here; for longer pieces the loop below logs only
            // cells 1 onward.
            if (1 == _cells.Length) {
                JLogger.ColorWrite(eLogColor.GREEN, string.Format("타일 등록(ID) : {0}", _cells[0].CellID));
                return;
            }

            for (int i = 1; i < _cells.Length; ++i) {
                var pos = transform.position + transform.right * i;
                _cells[i] = GridTile.GetGridInfo(pos);
                _cells[i].IsEmpty = false;
                JLogger.ColorWrite(eLogColor.GREEN, string.Format("타일 등록(ID) : {0}", _cells[i].CellID));
            }
        }

        /// <summary>
        /// Cell 을 기준으로 Cell ~ Cell+n 에 배치 가능한지 체크 합니다.
        /// </summary>
        /// <param name="Cell"> 드래그 하고 있는 Cell </param>
        /// <returns> 올바른 위치면 true </returns>
        public virtual bool IsCheckRange(Data_Cell Cell) {
            // Following cells are taken at Cell._pos plus i steps along the current right axis, so
            // the test follows the rotation. With cell_count 1 only the pivot is checked.
            if (false == Cell.IsEmpty)
                return false;

            for (int i = 1; i < cell_count; ++i) {
                var nextCell = GridTile.GetGridInfo(Cell._pos + transform.right * i);
                if (null == nextCell || false == nextCell.IsEmpty)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Frees the held cells so the piece's own footprint does not block IsCheckRange while it
        /// is dragged. The slots are nulled until SetCell runs again.
        /// </summary>
        public void BeginMove() {
            if (_cells[0] == null)
                return;

            for (int i = 0; i < _cells.Length; i++) {
                _cells[i].IsEmpty = true;
                _cells[i] = null;
            }
        }

        public void OnClick_Object() {
            GlobalButton.Instance.Active(this.transform, () => { Rot(); }, () => { RollBack(); });
        }

        private void RotTransform() {
            Vector3 rotEuler = transform.rotation.eulerAngles;
            rotEuler += new Vector3(0, 90, 0);
            // Y steps 0, 90, 180, 270 and then wraps: 270 + 90 = 360 is above 270, so it becomes
            // 0.
            if (270 < rotEuler.y)
                rotEuler.y = 0;

            transform.rotation = Quaternion.Euler(rotEuler);
        }

        private Data_Cell[] CachingCurrentCellsSetEmpty() {
            //캐싱
            var cells = new Data_Cell[cell_count - 1];
            var index = 1;
            for (int i = 0; i < cell_count - 1; i++, index++) {
                cells[i] = _cells[index];
                cells[i].IsEmpty = true;
            }

            return cells;
        }
        
        /// <summary>
        /// 회전 OK?
        /// </summary>
        private bool IsRotFindEmpty() {
            bool is_rotOk = false;

            // Keeps the first of the next three quarter turns whose trailing cells are all on the
            // grid and empty, then marks those cells into _cells.
            for (int i = 0; i < 3; ++i)
            {
                bool isValidOk = true;
                RotTransform();

                for (int f = 1; f < cell_count; ++f)
                {
                    Data_Cell data = GridTile.GetGridInfo(transform.position + transform.right * f);
                    if (null == data || false == data.IsEmpty)
                    {
                        isValidOk = false;
                        break;
                    }
                }

                if (isValidOk)
                {
                    is_rotOk = true;
                    break;
                }
            }

            if (is_rotOk)
            {
                for (int z = 1; z < cell_count; ++z)
                {
                    Data_Cell data = GridTile.GetGridInfo(transform.position + transform.right * z);
                    _cells[z] = data;
                    _cells[z].IsEmpty = false;
                }
            }

            return is_rotOk;
        }

        /// <summary>
        /// The trailing cells are freed before the search so the old footprint counts as empty. On
        /// failure _cells still holds them, because only a successful search overwrites slots 1
        /// onward.
        /// </summary>
        private void Rot() {
            if (1 < cell_count) {
                //회전하기 전의 Rotation
                Quaternion prev_rot = transform.rotation;

                Data_Cell[] prev_cells = CachingCurrentCellsSetEmpty();

                if (true == IsRotFindEmpty()) {
                    return;
                }

                //되돌리기
                transform.rotation = prev_rot;
                for (int i = 0; i < prev_cells.Length; ++i) {
                    prev_cells[i].IsEmpty = false;
                }
            }
            else if (1 == cell_count) {
                RotTransform();
            }
        }

        /// <summary>
        /// Destroy only takes effect at the end of the frame, so freeing _cells afterwards still
        /// runs.
        /// </summary>
        private void RollBack() {
            JEventHandler.ExecuteEvent("RollBackDragFurniture", this.listItem);

            GlobalButton.Instance.DeActive();
            Destroy(this.gameObject);

            GridTile.MoveOutCellInfo(in _cells);
        }
    }
}

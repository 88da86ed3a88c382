/*
 * Drop zones for shape blocks, each an outline given by the positions of its child transforms.
 * ColPoint stores one edge as a point and a perpendicular, and a position is inside only if it
 * lies on the positive side of every edge. The children must therefore be ordered so that these
 * perpendiculars face inward. Each zone registers in a static list per eBlockType. The static
 * CheckToZone stores the first zone of the type that contains the point as the target, and Equip
 * moves the dragged block there, removes the zone, and raises ActiveMakeButton once all lists are
 * empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zensator.DinoBlock
{
    public readonly struct ColPoint
    {
        public readonly Vector3 _pos;
        public readonly Vector3 _dir;

        public ColPoint(Vector3 pos, Vector3 dir) {
            this._pos = pos;
            // Crossing the edge direction with forward gives its perpendicular in the XY plane;
            // for example, edge (1,0,0) gives (0,-1,0).
            this._dir = Vector3.Cross(dir.normalized, Vector3.forward);
        }

        public bool IsInside(Vector3 mousePos) {
            Vector3 dir = mousePos - this._pos;
            dir.Normalize();
            // A point exactly on the edge line gives 0 and counts as outside.
            if (Vector3.Dot(dir, _dir) <= 0) {
                return false;
            }

            return true;
        }


    }


    public class DotLine_Block : MonoBehaviour
    {
        static protected DotLine_Block _target;

        /// <summary>
        /// One list per block type, indexed by the enum value, so eBlockType must map to 0 to 3.
        /// </summary>
        static protected List<DotLine_Block>[] _blocks = new List<DotLine_Block>[]
       {
            new List<DotLine_Block>(),
            new List<DotLine_Block>(),
            new List<DotLine_Block>(),
            new List<DotLine_Block>()
       };

        [SerializeField]
        public Vector3[] _point_poss;

        protected ColPoint[] _points;

        public eBlockType _type;

        public static void ClearBlocks() {
            _blocks[0].Clear();
            _blocks[1].Clear();
            _blocks[2].Clear();
            _blocks[3].Clear();
        }

        /// <summary>
        /// True once every zone is filled, and also true before any zone registers.
        /// </summary>
        static public bool IsCompletion => (_blocks[0].Count == 0 && _blocks[1].Count == 0 && _blocks[2].Count == 0 && _blocks[3].Count == 0);

        private void Awake() {
            int prev_index = 1;

            int length = this.transform.childCount;
            _points = new ColPoint[length];
            _point_poss = new Vector3[length];

            for (int i = 0; i < length; i++) {
                _point_poss[i] = this.transform.GetChild(i).position;
            }


            for (int i = 0; i < length; ++i) {
                // Edge i runs from point i to the next point and wraps at the end: with 4 children
                // the edges are 0-1, 1-2, 2-3 and 3-0. At least two children are needed.
                _points[i] = new ColPoint(_point_poss[i], _point_poss[prev_index] - _point_poss[i]);
                prev_index++;

                if (_point_poss.Length <= prev_index) {
                    prev_index = 0;
                }
            }

            _blocks[(int)_type].Add(this);

        }

        public static void Equip(Drag_Block dragBlock) {
            // Uses _target from a successful static CheckToZone earlier in the same drag, and
            // clears it so a zone is filled only once.
            dragBlock.Equip(_target.transform);

            _blocks[(int)_target._type].Remove(_target);

            _target = null;

            if (IsCompletion) {
                JEventHandler.ExecuteEvent("ActiveMakeButton");
            }
        }

        /// <summary>
        /// On false, _target keeps its earlier value.
        /// </summary>
        public static bool CheckToZone(Vector3 pos, eBlockType type) {
            foreach (var block in _blocks[(int)type]) {
                if (block.CheckToZone(pos)) {
                    _target = block;
                    return true;
                }
            }


            return false;
        }


        public virtual bool CheckToZone(Vector3 pos) {
            for (int i = 0; i < _points.Length; i++) {
                if (!_points[i].IsInside(pos)) {
                    return false;
                }
            }

            return true;
        }

    }
}

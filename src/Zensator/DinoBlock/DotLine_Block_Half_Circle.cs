/*
 * A drop zone that first requires the position to be within 63 units of the zone's own position in
 * the XY plane, then applies the base edge tests. Its Awake builds the edges and registers the
 * zone the same way as the base class.
 */
using UnityEngine;

namespace Zensator.DinoBlock
{
    public class DotLine_Block_Half_Circle : DotLine_Block
    {
        private void Awake() {

            int prev_index = 1;

            int length = this.transform.childCount;
            _points = new ColPoint[length];
            _point_poss = new Vector3[length];

            for (int i = 0; i < length; i++) {
                _point_poss[i] = this.transform.GetChild(i).position;
            }


            for (int i = 0; i < length; ++i) {
                _points[i] = new ColPoint(_point_poss[i], _point_poss[prev_index] - _point_poss[i]);
                prev_index++;

                if (_point_poss.Length <= prev_index) {
                    prev_index = 0;
                }
            }

            _blocks[(int)this._type].Add(this);
        }

        public override bool CheckToZone(Vector3 pos) {
            //원 or 반원 상자 체크

            if (Mathf.Pow(this.transform.position.x - pos.x, 2)
               + Mathf.Pow(this.transform.position.y - pos.y, 2)
               < Mathf.Pow(63, 2)) 
            {
                //기본함수 체크
                for (int i = 0; i < _points.Length; i++)
                {
                    if (!_points[i].IsInside(pos))
                    {
                        return false;
                    }
                }

                return true;



            }

            return false;

        }

    }
}

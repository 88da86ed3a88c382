/*
 * Stores its own Transform in a static field at Awake, and the last instance to wake replaces any
 * earlier one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zensator.DinoBlock
{
    public class FurnitureArrangementDragRoot : MonoBehaviour
    {
        public static Transform _global_tm;

        public void Awake() {
            _global_tm = this.GetComponent<Transform>();
        }



    }
}

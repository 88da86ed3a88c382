/*
 * Stores its RectTransform in a static field at Awake, so the object needs a RectTransform.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zensator.DinoBlock
{
    public class FurnitureMakingPlayGroundRoot : MonoBehaviour
    {
        public static RectTransform _global_tm;



        public void Awake() {
            _global_tm = this.GetComponent<RectTransform>();
        }



    }
}

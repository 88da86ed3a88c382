/*
 * A dragged UI block that either tweens onto a zone transform or shakes, fades out and destroys
 * itself.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Zensator.DinoBlock
{
    public class Drag_Block : MonoBehaviour
    {
        public Image _image;

        /// <summary>
        /// Position, rotation and full opacity tween together over 0.5 s.
        /// </summary>
        public void Equip(Transform tm) {
            DOTween.Sequence()
                .Append(transform.DOMove(tm.position, 0.5f))
                .Join(transform.DORotate(tm.eulerAngles, 0.5f))
                .Join(_image.DOFade(1, 0.5f));
        }

        /// <summary>
        /// Shakes and fades in over 0.5 s, then fades out over 1 s. The object is destroyed only
        /// when the whole sequence completes.
        /// </summary>
        public void Wrong() {
            DOTween.Sequence()
                .Append(transform.DOPunchRotation(new Vector3(0, 0, 45), 0.5f))
                .Join(_image.DOFade(1, 0.5f))
                .Append(_image.DOFade(0, 1.0f))
                .onComplete += () =>
                {
                    DestroyObject();
                };
        }

        public void DestroyObject() {
            Destroy(this.gameObject);
        }
    }

}

/*
 * Spins its object about its local Z axis by Speed degrees per second, independent of frame rate.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace Zensator
{
    public class JRotateUI : MonoBehaviour
    {
        public float Speed = 10f;

        void Update()
        {
            transform.Rotate(Vector3.forward, Speed * Time.deltaTime);
        }
    }
}

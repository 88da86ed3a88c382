/*
 * Walks a character to a target with a coroutine, turning toward it at a limited rate and moving 2
 * units per second. SetTargetPos starts the walk animation and replaces any walk already running.
 * On arrival the coroutine snaps to the target and triggers Idle.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Zensator.DinoBlock {

    public class Character : MonoBehaviour {

        public Animator animator;

        private Vector3 targetPos;
        private Coroutine coroutine;
        private float moveSpeed = 2.0f;
        private float rotateSpeed = 10.0f;

        public void SetTargetPos(Vector3 pos) {

            targetPos = pos;
            // A target equal to the current position starts no walk and sets no trigger.
            if (targetPos == transform.position) { return; }

            if (coroutine != null) { StopCoroutine(coroutine); }

            if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Gawoo_A_Walk"))
            {
                animator.SetTrigger("Walk");
            }
            coroutine = StartCoroutine(Move());
        }

        public void OnDisable() {
            StopAllCoroutines();
            coroutine = null;
        }

        IEnumerator Move() {

            while (true) {
                float step = moveSpeed * Time.deltaTime;

                Vector3 dir = targetPos - transform.position;
                // Turns at most rotateSpeed * deltaTime radians per frame toward the target.
                Vector3 rotate = Vector3.RotateTowards(
                transform.forward,
                dir,
                rotateSpeed * Time.deltaTime,
                0.0f
                );
                transform.rotation = Quaternion.LookRotation(rotate);
                transform.position += dir.normalized * step;

                // Compared squared: at 0.02 s a step is 0.04, so the walk ends once under 0.04
                // away, then snaps to the target instead of stepping past it.
                if ((targetPos - transform.position).sqrMagnitude < step * step) {
                    transform.position = targetPos;
                    break;
                }

                yield return null;
            }

            animator.SetTrigger("Idle");

            yield return null;
        }



    }
}

/*
 * One shared pair of rotate and roll-back buttons that hides itself on Awake. Active rebinds both
 * buttons to a click sound plus the given actions, moves the panel to the target's on-screen
 * position and shows it; DeActive hides it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zensator.DinoBlock
{
    public class GlobalButton : MonoBehaviour
    {
        public static GlobalButton Instance;
        private Transform _TM;

        public Button _button_Rot;
        public Button _button_RollBack;

        public void Awake() {
            Instance = this;
            _TM = transform.GetComponent<Transform>();
            this.gameObject.SetActive(false);
        }

        public void Active(Transform target, UnityEngine.Events.UnityAction rot, UnityEngine.Events.UnityAction rollBack) {


            // Clearing first stops actions bound for an earlier target from firing as well.
            _button_Rot.onClick.RemoveAllListeners();
            _button_RollBack.onClick.RemoveAllListeners();


            _button_Rot.onClick.AddListener(() => { JSoundManager.Instance.PlayEffect2("Click", 1.0f, 1); });
            _button_Rot.onClick.AddListener(rot);

            _button_RollBack.onClick.AddListener(() => { JSoundManager.Instance.PlayEffect2("Click", 1.0f, 1); });
            _button_RollBack.onClick.AddListener(rollBack);

            Vector3 viewportPoint = JSceneManager.Instance._cam.WorldToViewportPoint(target.transform.position);
            // Maps viewport 0 to 1 onto -960 to 960 and -540 to 540. A target at viewport (0.5,
            // 0.1) gives (0, -432), which the check below raises to -400.
            Vector3 moveVec = new Vector3(viewportPoint.x * 1920 - 960, viewportPoint.y * 1080 - 540, 0);

            if (moveVec.y < -400)
            {
                moveVec.y = -400;
            }

            _TM.localPosition = moveVec;
            _TM.localRotation = Quaternion.identity;

            this.gameObject.SetActive(true);
        }

        public void DeActive() {
            this.gameObject.SetActive(false);
        }
    }
}

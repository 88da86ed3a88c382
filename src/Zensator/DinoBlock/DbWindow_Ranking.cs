/*
 * Provides a rank panel that registers itself as the static Instance and hides itself in Awake.
 * OpenRankPage shows it, and its exit button hides it again.
 */
using UnityEngine.UI;
using UnityEngine;

namespace Zensator.DinoBlock
{
    public class DbWindow_Ranking : MonoBehaviour
    {
        public static DbWindow_Ranking Instance;
        public Button ExitButton;
        public void Awake()
        {
            Instance = this;

            ExitButton.onClick.AddListener(() =>
            {
                JSoundManager.Instance.PlayEffect2("Click");
                this.gameObject.SetActive(false);
            });

            // The object has to start active, because Awake, and with it the Instance assignment,
            // does not run on an inactive object.
            this.gameObject.SetActive(false);
        }

        public void OpenRankPage()
        {
            this.gameObject.SetActive(true);
        }
    }
}

/*
 * Base for sub windows: derived types supply Init, and opening and closing only toggle the
 * GameObject's active state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zensator.DinoBlock
{
    public abstract class SubWindow : MonoBehaviour
    {
        public abstract void Init();

        public virtual void CloseSubWindow() {
            if (this.gameObject.activeSelf)
            {
                this.gameObject.SetActive(false);
            }

        }

        public virtual void OpenSubWindow() {
            this.gameObject.SetActive(true);

        }
    
    
    }
}

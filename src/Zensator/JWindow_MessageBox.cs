/*
 * Message box window whose Yes button plays a click sound, switches to the entrance scene and
 * hides itself, while No plays the sound and hands a NO result to the window manager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Zensator.DinoBlock;

namespace Zensator
{
    public class JWindow_MessageBox : JWindow_base
    {
        /// <summary>
        /// Click sound name; a null or empty value skips the sound on both buttons.
        /// </summary>
        public string _sound_button = "Click";

        private eMessageBoxType _type;
        public Text _message;
        public Button _button_yes;
        public Button _button_no;

        public override void Awake()
        {
            base.Awake();
            _button_yes.onClick.AddListener(OnClick_Yes);
            _button_no.onClick.AddListener(OnClick_No);
        }

        // MessageBox를 보여줄 때는 Window를 띄우지 않고 Window의 창만 보여준다.
        public static void OpenMessageBox()
        {
            JSingleton<JWindowManager>.Instance.ShowMessageBox();
        }

        public void OpenErrorMessage(string text, Action<eMessageBoxButton> fun_res = null)
        {
            JSingleton<JWindowManager>.Instance.ShowMessageBox();
        }

        public void OnClick_Yes()
        {
            if(!string.IsNullOrEmpty(_sound_button))
                JSoundManager.Instance.PlayEffect2(_sound_button);
            // Yes hides its own GameObject directly rather than calling CloseMessageBox as No
            // does, so no button result is passed on.
            DbRoot.Instance.Manager.SceneManager.ChangeScene("DbScene_Enterance");
            this.gameObject.SetActive(false);
        }

        public void OnClick_No()
        {
            if (!string.IsNullOrEmpty(_sound_button))
                JSoundManager.Instance.PlayEffect2(_sound_button);
            
            JSingleton<JWindowManager>.Instance.CloseMessageBox(eMessageBoxButton.NO);
        }
    }
}

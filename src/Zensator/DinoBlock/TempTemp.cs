/*
 * A sub window whose Init makes the exit button play the click sound and raise SetLobbyState with
 * eLobbySceneState.None.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG;
using DG.Tweening;

namespace Zensator.DinoBlock
{
    public class TempTemp : SubWindow
    {
        public Button ExitButton;
        /// <summary>
        /// Each call adds another listener to ExitButton.
        /// </summary>
        public override void Init() {
            ExitButton.onClick.AddListener(() => 
            {
                JSoundManager.Instance.PlayEffect2("Click", 1.0f, 1);
                JEventHandler.ExecuteEvent("SetLobbyState", eLobbySceneState.None); 
            });
        }
    }
}

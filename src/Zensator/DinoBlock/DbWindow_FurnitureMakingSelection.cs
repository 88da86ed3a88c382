/*
 * Runs the furniture selection panel through named JEventHandler events. While enabled it listens
 * for the four NeedBlock labels, the selected name, the selection frame's position and the warning
 * toggles, and it unregisters the same handlers on disable. The make button reads the static
 * DbListItem_Furniture.Selected and either moves the lobby to the FurnitureMaking state or shows
 * the warning. Each opening hides the warning and the frame until events arrive.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Zensator.DinoBlock
{
    /// <summary>
    /// Furniture list (DbListItem_Furniture children): shows the selected piece's block costs and
    /// name, and switches to FurnitureMaking when it can be made.
    /// </summary>
    public class DbWindow_FurnitureMakingSelection : SubWindow
    {
        public Text[] NeedBlocks;
        public Text SelectedName;
        public GameObject WarningText;
        public GameObject SelectFrame;
        public Button MakeButton;

        /// <summary>
        /// The handlers are stored so that OnDisable removes the very delegates it registered. A
        /// fresh lambda would have its own closure, would not compare equal, and would stay
        /// registered.
        /// </summary>
        private Action<string>[] _need_blocks = new Action<string>[4];

        public override void Init()
        {
            MakeButton.onClick.AddListener(() =>
            {
                JSoundManager.Instance.PlayEffect2("Click");
                // With nothing selected, or with a selection whose IsMake is false, the press only
                // raises EnableWarningText, which this window's own handler answers while it is
                // enabled.
                if (null != DbListItem_Furniture.Selected && DbListItem_Furniture.Selected.IsMake)
                    JEventHandler.ExecuteEvent("SetLobbyState", eLobbySceneState.FurnitureMaking);
                else
                    JEventHandler.ExecuteEvent("EnableWarningText");
            });
        }

        public void OnEnable()
        {
            WarningText.SetActive(false);
            SelectFrame.SetActive(false);
            for (int i = 0; i < _need_blocks.Length; i++)
            {
                // Copying the label into a local gives each lambda its own captured Text.
                // NeedBlocks must hold at least four entries, because the loop runs over the four
                // handler slots.
                var text = NeedBlocks[i];
                _need_blocks[i] = s => text.text = s;
                JEventHandler.RegisterEvent("NeedBlock" + i, _need_blocks[i]);
            }
            JEventHandler.RegisterEvent<string>("SetSelectedFurniture", SetSelectedFurniture);
            JEventHandler.RegisterEvent<Transform>("SetSelected", SetSelected);
            JEventHandler.RegisterEvent("EnableWarningText", EnableWarningText);
            JEventHandler.RegisterEvent("DisableWarningText", DisableWarningText);
        }

        public void OnDisable()
        {
            for (int i = 0; i < _need_blocks.Length; i++)
                JEventHandler.UnregisterEvent("NeedBlock" + i, _need_blocks[i]);
            JEventHandler.UnregisterEvent<string>("SetSelectedFurniture", SetSelectedFurniture);
            JEventHandler.UnregisterEvent<Transform>("SetSelected", SetSelected);
            JEventHandler.UnregisterEvent("EnableWarningText", EnableWarningText);
            JEventHandler.UnregisterEvent("DisableWarningText", DisableWarningText);
        }

        private void SetSelectedFurniture(string name) { SelectedName.text = name; }

        private void SetSelected(Transform item)
        {
            SelectFrame.transform.position = item.position;
            SelectFrame.SetActive(true);
        }

        private void EnableWarningText() { WarningText.SetActive(true); }

        private void DisableWarningText() { WarningText.SetActive(false); }
    }
}

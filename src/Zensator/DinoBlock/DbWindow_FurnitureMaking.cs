using UnityEngine;
using UnityEngine.UI;

namespace Zensator.DinoBlock
{
    /// <summary>
    /// Builds the selected piece: its blueprint zones take the dragged blocks (DbListItem_DragBlock
    /// children), and the make button shows once every zone is filled.
    /// </summary>
    public class DbWindow_FurnitureMaking : SubWindow
    {
        public Button MakeButton;

        public override void Init()
        {
            MakeButton.onClick.AddListener(() =>
            {
                JSoundManager.Instance.PlayEffect2("Click");
                JEventHandler.ExecuteEvent("SetRealBlockCount");
                DbNetDataCenter.User.Furnitures.Add(DbListItem_Furniture.Selected.ItemIndex);
                JEventHandler.ExecuteEvent("SetLobbyState", eLobbySceneState.FurnitureMakingSelection);
            });
        }

        /// <summary>
        /// The blueprint is made after activation, so the play ground root has woken.
        /// </summary>
        public override void OpenSubWindow()
        {
            base.OpenSubWindow();
            DotLine_Block.ClearBlocks();
            Instantiate(ResourceManager.LoadGameObject($"04. Prefab/Furnitures/Making/{DbListItem_Furniture.Selected.ItemIndex}"), FurnitureMakingPlayGroundRoot._global_tm);
            MakeButton.gameObject.SetActive(false);
        }

        public void OnEnable()
        {
            JEventHandler.RegisterEvent("ActiveMakeButton", ActiveMakeButton);
        }

        /// <summary>
        /// Removes the blueprint and the placed blocks, everything under the play ground root.
        /// </summary>
        public void OnDisable()
        {
            JEventHandler.UnregisterEvent("ActiveMakeButton", ActiveMakeButton);
            JUtil.DestroyAllChildren(FurnitureMakingPlayGroundRoot._global_tm);
        }

        private void ActiveMakeButton() { MakeButton.gameObject.SetActive(true); }
    }
}

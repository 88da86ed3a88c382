using UnityEngine;

namespace Zensator.DinoBlock
{
    /// <summary>
    /// Lists the made pieces for dragging onto the floor; a placed piece's item hides until it is
    /// rolled back. Items are kept, so each opening adds only the pieces made since.
    /// </summary>
    public class DbWindow_FurnitureArrangement : SubWindow
    {
        public GameObject ListItemPrefab;
        public Transform Content;

        public override void Init() { }

        public void OnEnable()
        {
            for (int i = Content.childCount; i < DbNetDataCenter.User.Furnitures.Count; i++)
                Instantiate(ListItemPrefab, Content).GetComponent<DbListItem_DragFurniture>().Init(DbNetDataCenter.User.Furnitures[i]);

            JEventHandler.RegisterEvent<DbListItem_DragFurniture>("BathDragFurniture", BathDragFurniture);
            JEventHandler.RegisterEvent<DbListItem_DragFurniture>("RollBackDragFurniture", RollBackDragFurniture);
        }

        public void OnDisable()
        {
            JEventHandler.UnregisterEvent<DbListItem_DragFurniture>("BathDragFurniture", BathDragFurniture);
            JEventHandler.UnregisterEvent<DbListItem_DragFurniture>("RollBackDragFurniture", RollBackDragFurniture);
        }

        private void BathDragFurniture(DbListItem_DragFurniture item) { item.gameObject.SetActive(false); }

        private void RollBackDragFurniture(DbListItem_DragFurniture item) { item.gameObject.SetActive(true); }

        /// <summary>
        /// A tap off the UI on a placed piece shows its rotate and roll-back buttons.
        /// </summary>
        public void Update()
        {
            RaycastHit hit;
            if (Input.GetMouseButtonDown(0) && !JUtil.IsPointerOverUIObject(Input.mousePosition)
                && Physics.Raycast(JSceneManager.Instance._cam.ScreenPointToRay(Input.mousePosition), out hit))
            {
                var piece = hit.collider.GetComponentInParent<BathObject>();
                if (null != piece)
                    piece.OnClick_Object();
            }
        }
    }
}

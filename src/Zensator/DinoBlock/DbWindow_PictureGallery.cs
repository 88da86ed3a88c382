/*
 * On each enable, clears the gallery and adds one picture item for every id in the user's
 * Furnitures list, loading the sprite by that id, so a piece made twice shows twice.
 */
using UnityEngine;

namespace Zensator.DinoBlock
{
    /// <summary>
    /// Shows one picture for each made piece.
    /// </summary>
    public class DbWindow_PictureGallery : SubWindow
    {
        public GameObject ListItemPrefab;
        public Transform ListRoot;

        public override void Init() { }

        public void OnEnable()
        {
            JWindow_base.ClearListItem(ListRoot);
            foreach (var id in DbNetDataCenter.User.Furnitures)
                JWindow_base.AddListItem<DbListItem_Picture>(ListItemPrefab, ListRoot).Icon.sprite = ResourceManager.LoadSprite($"01. Texture/Furniture/{id}");
        }
    }
}

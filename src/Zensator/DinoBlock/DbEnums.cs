using UnityEngine;

namespace Zensator.DinoBlock
{
    /// <summary>
    /// Indexes BlockCounts and DotLine_Block's lists; the names also name the block list items, prefabs and sprites.
    /// </summary>
    public enum eBlockType { Square = 0, Rectangle = 1, Triangle = 2, HalfCircle = 3, None }

    public enum eBackgroundLayer { Wall, Floor }

    /// <summary>
    /// The value indexes DbRoot.Manager.CameraControllers.
    /// </summary>
    public enum eCameraControllerType { Normal = 0, House = 1 }

    public enum eLobbySceneState { None, FurnitureMakingSelection, FurnitureMaking, FurnitureArrangement, PictureGallery, Ranking }

    public class DDCanvas : MonoBehaviour
    {
    }
}

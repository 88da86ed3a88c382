/*
 * A list item that lets the player drag blocks of the type named by its GameObject, drawing on a
 * local count. The count is copied from the user's stored count on enable and changes only locally
 * during drags; the SetRealBlockCount event writes it back. A drop inside the matching zone equips
 * the block there. A failed drop returns the block to the count.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Zensator.DinoBlock
{
  public class DbListItem_DragBlock : MonoBehaviour, IDragHandler, IEventSystemHandler, IBeginDragHandler, IEndDragHandler
  {
    private eBlockType _type;
    private Text _count;
    private Drag_Block _obj_drag;
    
    int TempCount;

    private void Awake()
    {
      // Enum.Parse throws if the GameObject name is not an eBlockType member.
      _type = (eBlockType)System.Enum.Parse(typeof(eBlockType), this.name);
      _count = GetComponentInChildren<Text>();
    }

    public void SetRealBlockCount()
    {
      // Commits the local count, including blocks used in drags, to the stored user data.
      DbNetDataCenter.User.BlockCounts[(int)_type] = TempCount;
    }

    void OnEnable()
    {
      // Re-reads the stored count on each enable, which discards any local changes that were not
      // written back.
      TempCount = DbNetDataCenter.User.BlockCounts[(int)_type];
      _count.text = $"X {TempCount}";
      // The handler is registered only while the item is enabled, so only visible items write back
      // their counts.
      JEventHandler.RegisterEvent("SetRealBlockCount", SetRealBlockCount);
    }

    void OnDisable()
    {
      JEventHandler.UnregisterEvent("SetRealBlockCount", SetRealBlockCount);
    }

    public void OnDrag(PointerEventData eventData)
    {
      if (null == _obj_drag)
        return;
      _obj_drag.transform.position =  Input.mousePosition;
    }
    public void OnBeginDrag(PointerEventData eventData)
    {
      // No block is taken when none is left.
      _obj_drag = null;
      if (TempCount <= 0)
        return;

      _obj_drag = Instantiate(ResourceManager.LoadGameObject($"04. Prefab/Drag{this.name}"), FurnitureMakingPlayGroundRoot._global_tm).GetComponent<Drag_Block>();
      if (null == _obj_drag)
        return;

      // The count drops only after the drag prefab exists, so a missing prefab costs the player
      // nothing.
      TempCount--;
      _count.text = $"X {TempCount}";
    }
    public void OnEndDrag(PointerEventData eventData)
    {
      if (null == _obj_drag)
        return;

      if (DotLine_Block.CheckToZone(Input.mousePosition, _type))
      {
        DotLine_Block.Equip(_obj_drag);
        JSoundManager.Instance.PlayEffect2("BlockO");
        return;
      }

      JSoundManager.Instance.PlayEffect2("BlockX");

      // Restores the block taken at drag start.
      TempCount++;
      _count.text = $"X {TempCount}";
      _obj_drag?.Wrong();
      _obj_drag = null;
    }
  }//end_class
}//end_namespace

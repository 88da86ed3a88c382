/*
 * A list item that drags a furniture prefab, chosen by its key, onto a grid. During the drag, a
 * ray from the scene camera against the Grid layer snaps the copy to a cell centre, and the copy
 * is hidden when the ray misses the grid. _can_place and the static _hit, shared by every item,
 * carry the result to the drop. A drop on an empty cell that passes the object's range check binds
 * the copy to its cell and to this item, then raises BathDragFurniture. Any other drop destroys
 * the copy.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Zensator.DinoBlock
{
  public class DbListItem_DragFurniture : MonoBehaviour, IDragHandler, IEventSystemHandler, IBeginDragHandler, IEndDragHandler
  {
    public string _key;

    public Image _Icon;
    public Image _SelectFrame;

    private GameObject _dragObj;
    private static RaycastHit _hit;
    private bool _can_place;

    public void Init(string key)
    {
      _key = key;
      _Icon.sprite = ResourceManager.LoadSprite($"01. Texture/Furniture/{_key}");
      // Icons are forced to 212 by 212 whatever the sprite size.
      _Icon.rectTransform.sizeDelta = new Vector2(212, 212);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
      var prefab = ResourceManager.LoadGameObject($"04. Prefab/Furnitures/BathObj/{_key}");
      if (null == prefab) return;

      GlobalButton.Instance.DeActive();

      _dragObj = Instantiate(prefab, FurnitureArrangementDragRoot._global_tm);
      _SelectFrame.gameObject.SetActive(true);
    }

    public void OnDrag(PointerEventData eventData)
    {
      // Only colliders on the Grid layer are hit; shifting 1 left by the layer index builds a
      // single-layer mask.
      if (Physics.Raycast(JSceneManager.Instance._cam.ScreenPointToRay(Input.mousePosition), out _hit, float.MaxValue, 1 << LayerMask.NameToLayer("Grid")))
      {
        // A null result means the point lies in no cell. The copy stays where it was, but
        // placement is blocked.
        var cellCenterPos = GridTile.GetGridInfo(_hit.point);
        if(null != cellCenterPos)
        {
          if (false == _dragObj.activeSelf)
            _dragObj.SetActive(true);

          _dragObj.transform.position = cellCenterPos._pos;

          _can_place = true;
        }
        else
        {
          _can_place = false;
        }
      }
      else
      {
        if (_dragObj.activeSelf)
          _dragObj.SetActive(false);

        _can_place = false;
      }
    }
    public void OnEndDrag(PointerEventData eventData)
    {
      _SelectFrame.gameObject.SetActive(false);
      if (false == _can_place)
      {
        Destroy(_dragObj);
        return;
      }

      // Looks up the cell again from the last hit to check that it is still empty at drop time.
      var cellCenterPos = GridTile.GetGridInfo(_hit.point);
      if (cellCenterPos != null && cellCenterPos.IsEmpty)
      {
        _dragObj.transform.position = cellCenterPos._pos;
        var comp = _dragObj.GetComponent<BathObject>();
        if(comp.IsCheckRange(cellCenterPos))
        {
          comp.SetCell();
          comp.listItem = this;
          // Clearing the reference hands the placed object over, so the next drag creates its own
          // copy.
          _dragObj = null;

          JEventHandler.ExecuteEvent("BathDragFurniture", this);
        }
        else
        {
          Destroy(_dragObj);
        }
      }
      else
      {
        JLogger.ColorWrite(eLogColor.RED, $"오브젝트 배치 불가(ID) : {cellCenterPos.CellID}");
        Destroy(_dragObj);
      }

    }
  }//end_class
}//end_namespace

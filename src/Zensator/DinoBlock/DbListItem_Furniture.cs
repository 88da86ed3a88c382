/*
 * A furniture entry in a crafting list, set up from DataInfoManager using the key after the first
 * underscore in its GameObject name. On enable it clears the static Selected and greys its icon
 * unless the user holds enough of each of the four block types. A click selects the entry, plays a
 * sound and broadcasts the four required block counts, the item name and its transform through
 * JEventHandler. When blocks fall short, it raises a warning first.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zensator.DinoBlock
{
  public class DbListItem_Furniture : JListItem_base
  {
    public static DbListItem_Furniture Selected;

    public int MaxCount { get; private set; }
    public string ItemIndex;
    public string ItemName;

    private Button Button_Making;
    private Image Image_Icon;
    private Text Name;
    private int NeedBlock0_Count;
    private int NeedBlock1_Count;
    private int NeedBlock2_Count;
    private int NeedBlock3_Count;
    public bool IsMake;

    public override void Awake()
    {
      // A name such as Item_12 gives key 12; a name with no underscore throws.
      ItemIndex = this.name.Split('_')[1];
      var info = DataInfoManager.Instance._furniture_dic[ItemIndex];
      ItemName = info._name;
      MaxCount = info.max_count;
      Button_Making = this.GetComponent<Button>();
      Button_Making.onClick.AddListener(OnClick_Item);
      // Child 0 must hold the icon Image and child 1 the name Text.
      Image_Icon = this.transform.GetChild(0).GetComponent<Image>();
      Name = this.transform.GetChild(1).GetComponent<Text>();
      Name.text = ItemName;
      NeedBlock0_Count = info.block0_count;
      NeedBlock1_Count = info.block1_count;
      NeedBlock2_Count = info.block2_count;
      NeedBlock3_Count = info.block3_count;
    }

    public override void OnEnable()
    {
      Selected = null;
      IsMake = false;
      // IsMakePossible is the only place that sets IsMake to true, so the reset just above must
      // come first.
      Image_Icon.color = IsMakePossible();
    }

    private Color IsMakePossible()
    {
      // Each requirement is compared with the user's count at the same index, 0 to 3.
      if (NeedBlock0_Count <= DbNetDataCenter.User.BlockCounts[0] &&
          NeedBlock1_Count <= DbNetDataCenter.User.BlockCounts[1] &&
          NeedBlock2_Count <= DbNetDataCenter.User.BlockCounts[2] &&
          NeedBlock3_Count <= DbNetDataCenter.User.BlockCounts[3])
      {  
        IsMake = true;
        return Color.white;
      }
      else
      {
        // Half grey at half alpha marks an item that cannot be made yet.
        return new Color(0.5f, 0.5f, 0.5f, 0.5f);
      }
    }

    private void OnClick_Item()
    {
      if (!IsMake)
        JEventHandler.ExecuteEvent("EnableWarningText");

      // The item is selected even when blocks fall short; the only difference is the warning.
      Selected = this;
      JSoundManager.Instance.PlayEffect2("Click");
      JEventHandler.ExecuteEvent("NeedBlock0", $"X {Selected.NeedBlock0_Count}");
      JEventHandler.ExecuteEvent("NeedBlock1", $"X {Selected.NeedBlock1_Count}");
      JEventHandler.ExecuteEvent("NeedBlock2", $"X {Selected.NeedBlock2_Count}");
      JEventHandler.ExecuteEvent("NeedBlock3", $"X {Selected.NeedBlock3_Count}");
      JEventHandler.ExecuteEvent("SetSelectedFurniture", Selected.ItemName);
      JEventHandler.ExecuteEvent("SetSelected", this.transform);
    }
  }
}

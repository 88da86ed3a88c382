/*
 * Shows the user's count of the block type named by this GameObject and refreshes it on each
 * enable. ChangeText refreshes it only when the given type matches.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zensator.DinoBlock
{
  public class DbMyBlockUI : MonoBehaviour
  {
    private eBlockType _block_type;
    public Text _has_count;

    public void Awake()
    {
      // Enum.Parse throws if the name is not an eBlockType member.
      _block_type = (eBlockType)System.Enum.Parse(typeof(eBlockType), this.name);
    }

    public void OnEnable()
    {
      int blockCount = DbNetDataCenter.User.GetBlockCount(_block_type);
      _has_count.text = $"X {blockCount}";
    }

    private void ChangeText(eBlockType blockType)
    {
      if (blockType != _block_type)
        return;

      int blockCount = DbNetDataCenter.User.GetBlockCount(_block_type);
      _has_count.text = $"X {blockCount}";
    }
  }
}

/*
 * The quiz result window shows the user name and plays a win sound on enable. SetRewardBlock both
 * displays and grants reward blocks. Each block shown adds one to the user's count at its index
 * and fills one child slot of RewardRoot; unused slots are hidden. A bonus adds one random block
 * and shows it in BonusBlock, which is hidden again on disable.
 */
using DG.Tweening;
using Zensator;
using UnityEngine;
using UnityEngine.UI;

namespace Zensator.DinoBlock
{
  public class DbWindow_QuizResult : SubWindow
  {
    public Transform RewardRoot;
    public Image BonusBlock;

    public Text UserName;
    public Text QuziRank;
    public Text Score;
    public Text CumulativeScore;
    public Text AnswerCount;
    public Text FailCount;

    public Button ReStart;
    public Button ShowRank;
    public Button ExitQuiz;

    public override void Init() { }

    public void OnEnable()
    {
      UserName.text = DbNetDataCenter.User.Name;
      JSoundManager.Instance.PlayEffect2("YouWin", 1f, 1);
    }

    public void OnDisable()
    {
      BonusBlock.gameObject.SetActive(false);
    }

    public void SetRewardBlock(bool isBonus, params eBlockType[] blocks)
    {
      var child_count = RewardRoot.childCount;
      var count = blocks.Length;
      for (int i = 0; i < child_count; i++)
      {
        var child = RewardRoot.GetChild(i);
        // Blocks beyond the number of slots are neither shown nor granted; with 3 slots and 5
        // blocks, only the first 3 count.
        if(count <= i)
        {
          child.gameObject.SetActive(false);
        }
        else
        {
          var image = child.GetComponent<Image>();
          var index = (int)blocks[i];
          // The grant happens here, so calling this method twice grants the blocks twice.
          DbNetDataCenter.User.BlockCounts[index]++;
          image.sprite = ResourceManager.LoadSprite($"01. Texture/PuzzleBlock/{blocks[i]}");
          image.gameObject.SetActive(true);
        }
      }
      if(isBonus)
      {
        // The random index feeds both the grant and the sprite name, so the shown block matches
        // the one granted.
        var ran = JUtil.RandomRange(0, 4);
        DbNetDataCenter.User.BlockCounts[ran]++;
        BonusBlock.sprite = ResourceManager.LoadSprite($"01. Texture/PuzzleBlock/{(eBlockType)ran}");               
        BonusBlock.gameObject.SetActive(true);
      }
    }
  }
}

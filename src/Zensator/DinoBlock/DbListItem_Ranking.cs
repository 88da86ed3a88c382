/*
 * A ranking row that writes a rank, a name and a score into its three Text fields.
 */
using UnityEngine.UI;

namespace Zensator.DinoBlock
{
  public class DbListItem_Ranking : JListItem_base
  {
    public Text Text_Rank;
    public Text Text_Name;
    public Text Text_Score;

    public void Initialize(int rank, string name, int score)
    {
      Text_Rank.text = rank.ToString();
      Text_Name.text = name;
      Text_Score.text = score.ToString();
    }
  }
}

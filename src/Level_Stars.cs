/*
 * Shows three star images as filled or empty from the saved star count for the user's class and a
 * stage.
 */
using UnityEngine;
using UnityEngine.UI;

using Zensator.DinoBlock;

/// <summary>
/// level의 별을 컨트롤 하기 위한 스크립트 
/// prefab(Stars)에 들어가 있습니다.
/// </summary>
public class Level_Stars : MonoBehaviour
{
    public Image[] star_image = new Image[3];
    public Sprite star_fill;
    public Sprite star_empty;

    public void Initinfo(int stage)
    {
        for (int i = 0; i < 3; i++)
        {
            star_image[i].sprite = star_empty;
            // SchoolClass is 1-based and level slot 0 is read; a count of 2 fills stars 0 and 1.
            if (StarDataManager.Instance.StarDatas[DbNetDataCenter.User.SchoolClass - 1, stage, 0] > i)
            {
                star_image[i].sprite = star_fill;
            }
        }
    }
}

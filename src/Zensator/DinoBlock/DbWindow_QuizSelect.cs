/*
 * A stage picker. Init fills each Level_Stars entry with its zero-based stage index. Each of the
 * six buttons stores a stage number one higher than its button index in
 * DbNetDataCenter.SelectStage, then raises StartQuiz.
 */
using UnityEngine.UI;

namespace Zensator.DinoBlock
{
  public class DbWindow_QuizSelect : SubWindow
  {
    public Button[] StageButtons;
    public Level_Stars[] Level_Stars;

    public override void Init()
    {
      // Level_Stars needs at least MAX_STAGE entries.
      for (int i = 0; i < StarDataManager.MAX_STAGE; i++)
        Level_Stars[i].Initinfo(i);
    }
    public void Awake()
    {
      // Button 0 selects stage 1. The stage is set before StartQuiz is raised so that handlers see
      // the new value.
      StageButtons[0].onClick.AddListener(() => { JSoundManager.Instance.PlayEffect2("Click"); DbNetDataCenter.SelectStage = 1; JEventHandler.ExecuteEvent("StartQuiz"); });
      StageButtons[1].onClick.AddListener(() => { JSoundManager.Instance.PlayEffect2("Click"); DbNetDataCenter.SelectStage = 2; JEventHandler.ExecuteEvent("StartQuiz"); });
      StageButtons[2].onClick.AddListener(() => { JSoundManager.Instance.PlayEffect2("Click"); DbNetDataCenter.SelectStage = 3; JEventHandler.ExecuteEvent("StartQuiz"); });
      StageButtons[3].onClick.AddListener(() => { JSoundManager.Instance.PlayEffect2("Click"); DbNetDataCenter.SelectStage = 4; JEventHandler.ExecuteEvent("StartQuiz"); });
      StageButtons[4].onClick.AddListener(() => { JSoundManager.Instance.PlayEffect2("Click"); DbNetDataCenter.SelectStage = 5; JEventHandler.ExecuteEvent("StartQuiz"); });
      StageButtons[5].onClick.AddListener(() => { JSoundManager.Instance.PlayEffect2("Click"); DbNetDataCenter.SelectStage = 6; JEventHandler.ExecuteEvent("StartQuiz"); });
    }
  }
}

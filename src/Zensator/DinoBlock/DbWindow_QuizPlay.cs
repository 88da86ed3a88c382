/*
 * Runs a 25-question quiz round. StartQuiz fills a queue of offsets. Each NextQuiz adds the next
 * offset to the stage's base quiz index, shows the question, its optional image and its hint, and
 * wires up the answer buttons. A correct answer sends +20 to the score event and, when its
 * feedback popup closes, advances the reward tally, then loads the next question or raises
 * QuizTimeOut once the queue is empty. A wrong answer sends -20 and shows the explanation. A
 * random reward block with a random target count is kept until the target is reached, and each
 * reached target appends that block to _RewardBlockList.
 */
using DG.Tweening;
using Zensator;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Zensator.DinoBlock
{
  public class DbWindow_QuizPlay : SubWindow
  {
    private Queue<int> QuizIndex = new Queue<int>();
    /// <summary>
    /// Question width when an image shares the row; questions without an image widen to 1113.
    /// </summary>
    private const float QuestionSizeX = 556.5f;

    [Header("========Question==========")]
    public Text Question;
    public Text QuizNumber;
    public Image QuestionImage;

    [Header("========Reward==========")]
    public Text RewardCondition;
    public Image RewardIcon;
    /// <summary>
    /// Gains one entry per reached reward target and is cleared on each enable.
    /// </summary>
    public List<eBlockType> _RewardBlockList = new List<eBlockType>();

    public eBlockType RewardBlock { get; private set; } = eBlockType.None;

    public int RewardMaxCount { get; private set; }

    public int RewardCount { get; private set; }//추가적으로 획득해야하는 블록 갯수
    
    public Button PauseButton;

    public Button PauseClose;

    public GameObject Popup_Pause;

    [Header("========Answer Buttons==========")]
    public Button[] Button_Answers;
    public Text[] Text_Answers;

    [Header("========Hint==========")]
    public Button _Hit_Button;
    public Button _Hit_Close;
    public GameObject Popup_Hint;
    public Text Text_Hint;

    [Header("========Feed Back==========")]
    public GameObject FeedBack_Popup;
    public GameObject FeedBack_Answer;
    public GameObject FeedBack_Wrong;
    public Button FeedBack_AnswerCloseButton;
    public Button FeedBack_WrongCloseButton;
    public Text Text_Explanation;
    public Text SuccessIndex;

    public GameObject _Tuto;

    public void Awake()
    {
      _Hit_Button.onClick.AddListener(() => 
      { 
        JSoundManager.Instance.PlayEffect2("Click"); 
        Popup_Hint.SetActive(true);
      });
      _Hit_Close.onClick.AddListener(() => { JSoundManager.Instance.PlayEffect2("Click"); Popup_Hint.SetActive(false); });
      // The same PauseTimer event fires on both opening and closing the pause popup.
      PauseClose.onClick.AddListener(() => { JSoundManager.Instance.PlayEffect2("Click"); JEventHandler.ExecuteEvent("PauseTimer"); Popup_Pause.SetActive(false); });
      PauseButton.onClick.AddListener(() => { JSoundManager.Instance.PlayEffect2("Click"); JEventHandler.ExecuteEvent("PauseTimer"); Popup_Pause.SetActive(true); });
      FeedBack_WrongCloseButton.onClick.AddListener(() => { JSoundManager.Instance.PlayEffect2("Click"); FeedBack_Popup.SetActive(false); });
    }

    public void OnEnable()
    {
      // Enable clears the reward list; RewardBlock is reset in OnDisable, so a reopened window
      // draws a new reward.
      _RewardBlockList.Clear();
      _Tuto.SetActive(false);
    }

    public void OnDisable()
    {
      RewardBlock = eBlockType.None;
      FeedBack_Popup.SetActive(false);
      Popup_Hint.SetActive(false);
      Popup_Pause.SetActive(false);
    }

    /// <summary>
    /// The queue holds 0..24 in order, so questions are not shuffled.
    /// </summary>
    public void StartQuiz()
    {
      // Clearing first lets a round restart with no leftover offsets.
      QuizIndex.Clear();
      for (int i = 0; i < 25; i++)
      {
        QuizIndex.Enqueue(i);
      }
    }

    public void NextQuiz()
    {
      var stage = DbNetDataCenter.SelectStage;
      // Each question starts from the narrow layout, with the image hidden and the answers blank.
      Question.rectTransform.sizeDelta = new Vector2(QuestionSizeX, 228);
      QuestionImage.gameObject.SetActive(false);
      for (int j = 0; j < Text_Answers.Length; j++)
      {
        // Old listeners are removed so a button never fires a handler from an earlier question.
        Button_Answers[j].onClick.RemoveAllListeners();
        Text_Answers[j].text = "";
      }

      // A new reward is drawn only after the previous target was reached or the window was
      // disabled.
      if(RewardBlock == eBlockType.None)
      {
        RewardBlock = (eBlockType)JUtil.RandomRange(0, 4);
        RewardCount = 0;
        RewardMaxCount = JUtil.RandomRange(1, 4);
        RewardCondition.text = string.Format("( {0} / {1} )", RewardCount, RewardMaxCount);
        RewardIcon.sprite = ResourceManager.LoadSprite($"01. Texture/PuzzleBlock/{RewardBlock}");
      }

      // The stage base comes from GetQuizIndex and the offset from the queue; for example, base
      // 100 and offset 3 load quiz 103. Dequeue throws if the queue is empty, so StartQuiz must
      // run first.
      var index = DbNetDataCenter.User.GetQuizIndex(stage) + QuizIndex.Dequeue();
      // After the first Dequeue, 24 offsets remain, so the counter reads (1 / 25).
      QuizNumber.text = string.Format("({0} / 25)", 25 - QuizIndex.Count);
      var csv = DataInfoManager.Instance._quiz_dic[index];
      if(null != csv)
      {
        Question.text = csv._quiz_content;
        if(csv.IsQuizImage)
        {
          // The image path is built from the user's class, the stage and the quiz's image name.
          var path = $"01. Texture/{DbNetDataCenter.User.SchoolClass}_{stage}/{csv._content_image_path}";
          QuestionImage.sprite = ResourceManager.LoadSprite(path);
          QuestionImage.gameObject.SetActive(true);
        }
        else
        {
          // Without an image, the question takes the full 1113 width.
          Question.rectTransform.sizeDelta = new Vector2(1113, 228);
        }
        SetAnswers(csv);
        Text_Hint.text = csv._hint;
      }
    }

    public void OnClick_ResultPopUp(bool answer, string wrongText = "")
    {
      FeedBack_Popup.SetActive(true);
      FeedBack_Answer.SetActive(answer);
      FeedBack_Wrong.SetActive(!answer);
      if (answer)
      {
        JSoundManager.Instance.PlayEffect2("O", 1.5f, 1);
        FeedBack_AnswerCloseButton.onClick.RemoveAllListeners();
        // The close handler is rebuilt for each correct answer, so closing the popup advances only
        // once.
        FeedBack_AnswerCloseButton.onClick.AddListener(() =>
        {
          JSoundManager.Instance.PlayEffect2("Click");
          // The tally rises when the feedback popup closes, not when the answer is clicked. Once
          // it equals the target, the block is banked and the next NextQuiz draws a new reward.
          if(++RewardCount == RewardMaxCount)
          {
            _RewardBlockList.Add(RewardBlock);
            RewardBlock = eBlockType.None;
          }
          RewardCondition.text = string.Format("( {0} / {1} )", RewardCount, RewardMaxCount);

          // An empty queue means all 25 questions have been shown.
          if (QuizIndex.Count == 0)
          {
            JEventHandler.ExecuteEvent("QuizTimeOut");
            FeedBack_Popup.SetActive(false);
          }
          else
          {
            NextQuiz();
            FeedBack_Popup.SetActive(false);
          }
        });
      }
      else
      {
        JSoundManager.Instance.PlayEffect2("X", 1.9f, 1);
        Text_Explanation.text = wrongText;
      }
    }

    public void SetAnswers(DataInfo_Quiz csv)
    {
      // Shows the zero-based answer index plus one, so index 2 reads as 3.
      SuccessIndex.text = $"정답 : {csv._answer_index + 1}번";
      // _quiz_examples and Button_Answers need at least as many entries as Text_Answers.
      for (int i = 0; i < Text_Answers.Length; i++)
      {
        Text_Answers[i].text = csv._quiz_examples[i];
        if (i == csv._answer_index)
        {
          Button_Answers[i].onClick.AddListener(() => { JSoundManager.Instance.PlayEffect2("Click"); JEventHandler.ExecuteEvent("SetQuizCurrentScore", +20); OnClick_ResultPopUp(true); Popup_Hint.SetActive(false); });
        }
        else
        {
          // Each closure captures csv, so a wrong answer shows the explanation for this question.
          Button_Answers[i].onClick.AddListener(() => 
          {
            JSoundManager.Instance.PlayEffect2("Click");
            JEventHandler.ExecuteEvent("SetQuizCurrentScore", -20);
            OnClick_ResultPopUp(false, csv._explanation);
            Popup_Hint.SetActive(false);
          });
        }
        // Forces an immediate layout pass so each button's size follows its new answer text.
        LayoutRebuilder.ForceRebuildLayoutImmediate(Button_Answers[i].transform as RectTransform);
      }
    }

    public override void Init() { }
  }
}

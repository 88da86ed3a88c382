/*
 * Runs the quiz scene's cycle. Enabling the scene registers four named event handlers and opens
 * stage select. A StartQuiz event resets the tallies, swaps to the play window, shows the first
 * question and starts the timer. Each SetQuizCurrentScore event adds to the score and counts a
 * right or a wrong answer. QuizTimeOut stops the clock, fills the result window, adds to the
 * user's cumulative score and saves stars for the class and stage. Disabling removes the same
 * handlers and stops the timer. The result window's three buttons, wired once in Awake, lead back
 * to stage select, to the ranking or to the lobby.
 */
using UnityEngine;

namespace Zensator.DinoBlock
{
    /// <summary>
    /// Quiz scene: stage select, play against the timer, result with stars and reward blocks.
    /// </summary>
    public class DbScene_Quiz : JScene
    {
        public DbWindow_QuizSelect _window_Select;
        public DbWindow_QuizPlay _window_Play;
        public DbWindow_QuizResult _window_Result;
        public UI_Timer _timer;
        /// <summary>
        /// In seconds, so the default gives each play 600 seconds, or ten minutes, on the clock.
        /// </summary>
        public float _quiz_time = 600f;

        // The played stage's figures.
        private int _score;
        private int _answerCount;
        private int _failCount;

        public void Awake()
        {
            // These listeners are wired in Awake rather than OnEnable, so they are added once
            // however often the scene is entered.
            _window_Result.ReStart.onClick.AddListener(() => { JSoundManager.Instance.PlayEffect2("Click"); ShowStageSelect(); });
            _window_Result.ShowRank.onClick.AddListener(() => { JSoundManager.Instance.PlayEffect2("Click"); DbWindow_Ranking.Instance.OpenRankPage(); });
            _window_Result.ExitQuiz.onClick.AddListener(() => { JSoundManager.Instance.PlayEffect2("Click"); JSceneManager.Instance.ChangeScene(nameof(DbScene_Lobby)); });
        }

        public override void OnEnable()
        {
            base.OnEnable();

            // OnDisable removes these with the same method groups, so entering the scene again
            // doesn't stack a second handler for any event.
            JEventHandler.RegisterEvent("StartQuiz", StartQuiz);
            JEventHandler.RegisterEvent("QuizTimeOut", QuizTimeOut);
            JEventHandler.RegisterEvent<int>("SetQuizCurrentScore", SetQuizCurrentScore);
            JEventHandler.RegisterEvent("PauseTimer", PauseTimer);

            ShowStageSelect();
        }

        public override void OnDisable()
        {
            base.OnDisable();

            JEventHandler.UnregisterEvent("StartQuiz", StartQuiz);
            JEventHandler.UnregisterEvent("QuizTimeOut", QuizTimeOut);
            JEventHandler.UnregisterEvent<int>("SetQuizCurrentScore", SetQuizCurrentScore);
            JEventHandler.UnregisterEvent("PauseTimer", PauseTimer);
            // Stopping here means a disabled scene leaves no countdown running that could later
            // raise QuizTimeOut.
            _timer.StopTimer();
        }

        private void ShowStageSelect()
        {
            // Both windows are closed first, so stage select ends up the only open window whether
            // it is reached from enable, a restart or the result window.
            _window_Play.CloseSubWindow();
            _window_Result.CloseSubWindow();
            _window_Select.Init();
            _window_Select.OpenSubWindow();
        }

        private void StartQuiz()
        {
            // The tallies are reset before the question window opens, so figures from an earlier
            // stage never carry into a new one.
            _score = _answerCount = _failCount = 0;
            _window_Select.CloseSubWindow();
            _window_Play.OpenSubWindow();
            _window_Play.StartQuiz();
            _window_Play.NextQuiz();
            _timer.StartTimer(_quiz_time);
        }

        private void SetQuizCurrentScore(int score)
        {
            _score += score;
            // A positive score counts as a right answer; a score of zero or less counts as a wrong
            // one.
            if (0 < score) _answerCount++;
            else _failCount++;
        }

        private void PauseTimer()
        {
            // Flips the stop flag, so two PauseTimer events in a row, pause then continue, leave
            // the timer running again.
            _timer._is_stop = !_timer._is_stop;
        }

        /// <summary>
        /// All 25 answered or the clock ran out. Rank 1 from 80% of the most a stage gives (25 x 20),
        /// 2 from 50%, else 3.
        /// </summary>
        private void QuizTimeOut()
        {
            _timer.StopTimer();
            // The reward list is taken into an array before the play window closes, and that array
            // is what the result window receives.
            var blocks = _window_Play._RewardBlockList.ToArray();
            _window_Play.CloseSubWindow();
            _window_Result.OpenSubWindow();

            // The most is 25 x 20 = 500, so rank 1 needs 400 or more and rank 2 needs 250 to 399.
            // For example, a score of 320 gives rank 2 and 240 gives rank 3.
            int rank = 25 * 20 * 0.8f <= _score ? 1 : 25 * 20 * 0.5f <= _score ? 2 : 3;
            _window_Result.Score.text = _score.ToString();
            // The cumulative field shows the value AddScore returns after this stage's score is
            // added.
            _window_Result.CumulativeScore.text = DbNetDataCenter.User.AddScore(_score).ToString();
            _window_Result.AnswerCount.text = _answerCount.ToString();
            _window_Result.FailCount.text = _failCount.ToString();
            _window_Result.QuziRank.text = rank.ToString();
            // The bonus flag is true only when no answer was wrong, whatever the score.
            _window_Result.SetRewardBlock(0 == _failCount, blocks);

            // SchoolClass and SelectStage are turned into zero-based indexes, so class 4 and stage
            // 3 are saved at 3 and 2.
            StarDataManager.Instance.SetStageStars(DbNetDataCenter.User.SchoolClass - 1, DbNetDataCenter.SelectStage - 1, 0, StarDataManager.GetStarJudge(rank));
        }
    }
}

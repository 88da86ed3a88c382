/*
 * Tests the quiz scene from a grade's stage select, choosing answer buttons from the game's own
 * question table so right and wrong answers are known without hard-coding them. The score is read
 * from the scene's private _score field by reflection, and the stars by counting filled star
 * images. Play runs the 25 questions of a stage with a chosen number of wrong tries on the first
 * one. AssertResult checks the result window and that the block stock grew by the won blocks, plus
 * one bonus block only after a run with no fails. Star data lives in a PlayerPrefs file that a
 * test can hand to a new game.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zensator;
using Zensator.DinoBlock;

public class QuizTests
{
    /// <summary>A game at the quiz's stage select of that grade.</summary>
    static TestGame Start(int grade = 3, string prefs = null)
    {
        // prefs names a PlayerPrefs file for the new game to load.
        var game = new TestGame(prefs: prefs);
        game.Run("click Btn_GameStart", $"click Btn_Class{grade}", "wait 3", "click Btn_Quiz", "wait 3");
        return game;
    }

    static DbScene_Quiz Scene => (DbScene_Quiz)JScene.Current;

    /// <summary>Question n (0-based) of the stage, from the game's own table.</summary>
    static DataInfo_Quiz Q(int stage, int n) => DataInfoManager.Instance._quiz_dic[DbNetDataCenter.User.GetQuizIndex(stage) + n];

    /// <summary>
    /// _answer_index is 0-based and the buttons run 1 to 4, so index 2 means Btn_Answer3.
    /// </summary>
    static int Right(int stage, int n) => Q(stage, n)._answer_index + 1;

    /// <summary>
    /// Moves to the next button and wraps around: right 3 gives 4, and right 4 gives 1.
    /// </summary>
    static int Wrong(int stage, int n) => Right(stage, n) % 4 + 1;

    static int Score() => (int)typeof(DbScene_Quiz).GetField("_score", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Scene);

    static bool Shown(string name) => TestGame.Find<Transform>(name) != null;

    static int Stars(int stage)
    {
        var stars = TestGame.Find<Level_Stars>($"Stars{stage}");
        // A star counts when its image holds the filled sprite.
        return stars.star_image.Count(i => i.sprite == stars.star_fill);
    }

    /// <summary>Plays the stage to its end: the first question answered wrongly `fails` times, every question rightly.</summary>
    static void Play(TestGame game, int stage, int fails)
    {
        game.Run($"click Btn_Stage{stage}");
        for (int n = 0; n < 25; n++)
        {
            // Only question 0 gets wrong tries, and each is closed with Btn_WrongClose before the
            // right answer.
            for (int f = 0; n == 0 && f < fails; f++) game.Run($"click Btn_Answer{Wrong(stage, n)}", "click Btn_WrongClose");
            game.Run($"click Btn_Answer{Right(stage, n)}", "click Btn_AnswerClose");
        }
    }

    /// <summary>The result's figures, and the banked blocks (as many as the result has slots) credited, with the bonus or not.</summary>
    static void AssertResult(TestGame game, int score, int answers, int fails, int rank)
    {
        Assert.True(Shown("Window_QuizResult"));
        Assert.False(Shown("Window_QuizPlay"));
        Assert.Equal(new[] { $"{score}", $"{score}", $"{answers}", $"{fails}", $"{rank}", "아무개" },
            new[] { "Text_Score", "Text_CumulativeScore", "Text_AnswerCount", "Text_FailCount", "Text_Rank", "Text_UserName" }.Select(game.Text));
        // Each entry is a block kind whose int is its stock index; only as many as the result
        // window shows are counted.
        var won = Scene._window_Play._RewardBlockList.Take(Scene._window_Result.RewardRoot.childCount).ToList();
        // Per kind, the stock minus the starting 20, 50, 15, 15 and minus the won blocks of that
        // kind leaves the bonus; for example, 21 squares with none won leaves 1.
        var extra = Enumerable.Range(0, 4).Select(t => DbNetDataCenter.User.BlockCounts[t] - new[] { 20, 50, 15, 15 }[t] - won.Count(b => (int)b == t)).ToArray();
        Assert.All(extra, e => Assert.InRange(e, 0, 1));
        Assert.Equal(fails == 0 ? 1 : 0, extra.Sum());
        Assert.Equal(fails == 0, Shown("BonusBlock"));
    }

    [Fact]
    public void QuizOpensTheStageSelectWithTheGradesStars()
    {
        var prefs = Path.Combine(Path.GetTempPath(), $"prefs-{Guid.NewGuid():N}.json");
        PlayerPrefs.FilePath = prefs;
        // Written before the game starts, so the game loads it.
        PlayerPrefs.SetString("starData", "{\"grade3\":{\"stage1\":[3,0,0,0,0]},\"grade4\":{\"stage2\":[2,0,0,0,0]}}");
        using var game = Start(4, prefs);
        Assert.Equal("DbScene_Quiz", JScene.Current.Name);
        Assert.True(Shown("Window_QuizSelect"));
        Assert.False(Shown("Window_QuizPlay") || Shown("Window_QuizResult"));
        // Grade 4 shows only its own data: 2 stars on stage 2, and grade 3's entry doesn't appear.
        Assert.Equal(new[] { 0, 2, 0, 0, 0, 0 }, Enumerable.Range(1, 6).Select(Stars));
    }

    [Fact]
    public void AStageDealsItsFirstQuestionAndARewardGoal()
    {
        using var game = Start(5);
        game.Run("click Btn_Stage2");
        var q = Q(2, 0);
        Assert.Equal(52000, q._id);
        Assert.False(Shown("Window_QuizSelect"));
        Assert.Equal("(1 / 25)", game.Text("Text_QuizNumber"));
        Assert.Equal(q._quiz_content, game.Text("Text_Question"));
        Assert.Equal(q._quiz_examples, Enumerable.Range(1, 4).Select(i => TestGame.Find<Button>($"Btn_Answer{i}").GetComponentInChildren<Text>().text));
        // The reward goal is 1, 2 or 3, and none are earned yet.
        Assert.Matches(@"^\( 0 / [123] \)$", game.Text("Text_RewardCondition"));
        Assert.Equal("09:59", game.Text("Text_Time"));
    }

    [Fact]
    public void ARightAnswerAddsTwentyAndItsCloseDealsTheNextQuestion()
    {
        using var game = Start();
        game.Run("click Btn_Stage1", $"click Btn_Answer{Right(1, 0)}");
        Assert.Contains("[Sound] O", game.Log.ToString());
        Assert.Equal(20, Score());
        Assert.True(Shown("FeedBack_Answer"));
        game.Run("click Btn_AnswerClose");
        Assert.False(Shown("FeedBack_Popup"));
        Assert.Equal("(2 / 25)", game.Text("Text_QuizNumber"));
        Assert.Equal(Q(1, 1)._quiz_content, game.Text("Text_Question"));
        var play = Scene._window_Play;
        // One right answer adds one, either to the reward counter or to the list of won blocks.
        Assert.Equal(1, play.RewardCount + play._RewardBlockList.Count);
        Assert.Equal($"( {play.RewardCount} / {play.RewardMaxCount} )", game.Text("Text_RewardCondition"));
    }

    [Fact]
    public void AWrongAnswerTakesTwentyExplainsAndLetsThePlayerAnswerAgain()
    {
        using var game = Start();
        var q = Q(1, 0);
        game.Run("click Btn_Stage1", $"click Btn_Answer{Wrong(1, 0)}");
        Assert.Contains("[Sound] X", game.Log.ToString());
        // The cost of 20 applies even from 0, and the right answer afterward brings the score back
        // to 0.
        Assert.Equal(-20, Score());
        Assert.False(Shown("FeedBack_Answer"));
        Assert.Equal(q._explanation, game.Text("Text_Explanation"));
        Assert.Equal($"정답 : {q._answer_index + 1}번", game.Text("Text_SuccessIndex"));
        game.Run("click Btn_WrongClose");
        Assert.False(Shown("FeedBack_Popup"));
        Assert.Equal("(1 / 25)", game.Text("Text_QuizNumber"));
        game.Run($"click Btn_Answer{Right(1, 0)}");
        Assert.Equal(0, Score());
        Assert.True(Shown("FeedBack_Answer"));
    }

    [Fact]
    public void TheHintOpensAndCloses()
    {
        using var game = Start();
        game.Run("click Btn_Stage1", "click Btn_Hint");
        Assert.Equal(Q(1, 0)._hint, game.Text("Text_Hint"));
        game.Run("click Btn_HintClose");
        Assert.False(Shown("Popup_Hint"));
    }

    [Fact]
    public void PauseStopsTheClockAndItsCloseRunsItOn()
    {
        using var game = Start();
        game.Run("click Btn_Stage1", "wait 1");
        var time = game.Text("Text_Time");
        // The clock starts at 10:00 and has moved after a second.
        Assert.NotEqual("10:00", time);
        game.Run("click Btn_Pause", "wait 2");
        Assert.True(Shown("Popup_Pause"));
        Assert.Equal(time, game.Text("Text_Time"));
        game.Run("click Btn_PauseClose", "wait 2");
        Assert.False(Shown("Popup_Pause"));
        Assert.NotEqual(time, game.Text("Text_Time"));
    }

    [Fact]
    public void AllAnsweredShowsTheResultAndCreditsTheBlocksWithoutBonusAfterAFail()
    {
        using var game = Start();
        Play(game, 1, 1);
        Assert.NotEmpty(Scene._window_Play._RewardBlockList);
        // 25 right answers give 500, less 20 for the wrong one, so 480, which is at least 80 % of
        // 500: rank 1 and no bonus.
        AssertResult(game, 480, 25, 1, 1);
        Assert.Contains("[Sound] YouWin", game.Log.ToString());
    }

    [Fact]
    public void TheClockRunningOutEndsTheQuizOnceWithTheBonus()
    {
        using var game = Start();
        // A one-second clock set before the stage starts runs out during the waits.
        Scene._quiz_time = 1f;
        // The second wait runs past the end, so a second end would credit another bonus and break
        // AssertResult's 0-to-1 check.
        game.Run("click Btn_Stage1", $"click Btn_Answer{Right(1, 0)}", "click Btn_AnswerClose", "wait 1", "wait 1");
        // 20 of 500 is under half, so rank 3; with no fail the bonus is given.
        AssertResult(game, 20, 1, 0, 3);
        Assert.True(Scene._timer._is_stop);
    }

    [Fact]
    public void TheRankIsOneFromEightyPercentTwoFromFiftyAndGivesItsStars()
    {
        using var game = Start();
        // 5 fails give 400, rank 1; 6 give 380, rank 2; 12 give 260, still at least 250, rank 2;
        // 13 give 240, rank 3. The stars are 4 minus the rank.
        int[] fails = { 5, 6, 12, 13 }, ranks = { 1, 2, 2, 3 };
        for (int s = 0; s < 4; s++)
        {
            Play(game, s + 1, fails[s]);
            Assert.Equal($"{500 - 20 * fails[s]}", game.Text("Text_Score"));
            Assert.Equal($"{ranks[s]}", game.Text("Text_Rank"));
            game.Run("click Btn_ReStart");
            Assert.Equal(4 - ranks[s], Stars(s + 1));
        }
    }

    [Fact]
    public void StarsShowAfterAStageAreKeptWhenWorseAndAfterARestart()
    {
        var kept = Path.Combine(Path.GetTempPath(), $"prefs-{Guid.NewGuid():N}.json");
        using (var game = Start())
        {
            Play(game, 1, 0);
            game.Run("click Btn_ReStart");
            Assert.Equal(3, Stars(1));
            // 240 points is rank 3, one star, yet the stage keeps the 3 stars it had.
            Play(game, 1, 13);
            Assert.Equal("3", game.Text("Text_Rank"));
            game.Run("click Btn_ReStart");
            Assert.Equal(3, Stars(1));
            // Copied while the game is still open, so the next game can load the saved stars.
            File.Copy(PlayerPrefs.FilePath, kept);
        }
        using (Start(prefs: kept))
            Assert.Equal(new[] { 3, 0, 0, 0, 0, 0 }, Enumerable.Range(1, 6).Select(Stars));
    }

    [Fact]
    public void RestartTheRankPageAndExitToTheLobbyWork()
    {
        using var game = Start();
        // Half a second runs out within the wait, so stage 1 ends with no answers: score 0, rank
        // 3, one star.
        Scene._quiz_time = 0.5f;
        game.Run("click Btn_Stage1", "wait 1", "click Btn_ReStart");
        Assert.True(Shown("Window_QuizSelect"));
        Assert.False(Shown("Window_QuizResult"));
        Assert.Equal(1, Stars(1));
        game.Run("click Btn_Stage2", "wait 1", "click Btn_ShowRank");
        Assert.True(Shown("DbWindow_Ranking"));
        game.Run("click Btn_RankExit");
        Assert.False(Shown("DbWindow_Ranking"));
        game.Run("click Btn_ExitQuiz", "wait 3");
        Assert.Equal("DbScene_Lobby", JScene.Current.Name);

        // Back again, the quiz's events are heard once.
        game.Run("click Btn_Quiz", "wait 3", "click Btn_Stage1", $"click Btn_Answer{Right(1, 0)}");
        Assert.Equal(20, Score());
    }
}

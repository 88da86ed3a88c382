/*
 * Drives the entrance scene end to end through a TestGame host: the boot fade, logging in, picking
 * a grade to reach the lobby, quitting, a login with no server, and the "show" dump command. Each
 * test makes a fresh TestGame in a using block. Commands go in as strings through game.Run or
 * Host.Execute, and time passes through Host.Wait, Host.Frames or game.Until.
 */
using UnityEngine;
using Xunit;
using Zensator;
using Zensator.DinoBlock;

public class EntranceTests
{
    [Fact]
    public void BootFadesInToTheEntranceWithTheGradesHidden()
    {
        // With build: false, the scene is built explicitly on the next line, so the fade can be
        // checked from the very first frame.
        using var game = new TestGame(build: false);
        SceneBuilder.Build();
        var fade = JSingleton<JWindowManager>.Instance;
        Host.Frames(1);
        Assert.True(fade.FadeImageCanvas.enabled);
        Host.Wait(1f);
        // The fade is expected to be fully opaque after one second. By three seconds in, the
        // entrance scene is current and the overlay is off and clear.
        Assert.True(fade._fade_image.color.a > 0.99f);
        Host.Wait(2f);
        Assert.Equal("DbScene_Enterance", JScene.Current.Name);
        Assert.False(fade.FadeImageCanvas.enabled);
        Assert.True(fade._fade_image.color.a < 0.01f);
        // Boot is also expected to load the user and both quiz tables, 600 entries each, and to
        // keep the grade picker hidden until start is clicked.
        Assert.Equal("아무개", DbNetDataCenter.User.Name);
        Assert.Equal(600, DbRoot.Instance._quiz_dic.Count);
        Assert.Equal(600, DataInfoManager.Instance._quiz_dic.Count);
        Assert.False(((DbScene_Enterance)JScene.Current).SelectClass.activeSelf);
    }

    [Fact]
    public void StartLogsInShowsTheGradesEachGradeOpensTheLobbyAndExitQuits()
    {
        using var game = new TestGame();
        game.Run("click Btn_GameStart");
        Assert.Contains("[Sound] StartButton", game.Log.ToString());
        Assert.NotNull(TestGame.Find<Transform>("Btn_Class6"));
        game.Until(() => NetworkManager.isLogin);
        Assert.True(NetworkManager.isLogin);

        // Grades 3 to 6 each reach the lobby. Exit then Yes returns to the entrance, and start is
        // clicked again so the next grade button is shown.
        for (int grade = 3; grade <= 6; grade++)
        {
            game.Run($"click Btn_Class{grade}", "wait 3");
            Assert.Equal(grade, DbNetDataCenter.User.SchoolClass);
            Assert.Equal("DbScene_Lobby", JScene.Current.Name);
            game.Run("click Btn_Exit", "click Btn_Yes", "wait 3", "click Btn_GameStart");
        }
        // Host.Execute is expected to return false for the exit button; the quit request is what
        // shows it worked.
        Assert.False(Host.Execute("click Btn_GameExit"));
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void ALoginWithNoServerIsLoggedAndTheGameGoesOn()
    {
        using var game = new TestGame(server: false);
        game.Run("click Btn_GameStart");
        // Waits until the failure message reaches the log; the game must still let grade 3 open
        // the lobby.
        game.Until(() => game.Log.ToString().Contains("Login failed"));
        Assert.False(NetworkManager.isLogin);
        game.Run("click Btn_Class3", "wait 3");
        Assert.Equal("DbScene_Lobby", JScene.Current.Name);
    }

    [Fact]
    public void ShowPrintsTextsImagesAndPiecesAndUnknownNamesAreReported()
    {
        using var game = new TestGame();
        // An unknown name is written to the log rather than failing the run. "show" prints each
        // active object by hierarchy path with its text, its position and facing, or its image
        // name.
        game.Run("click Nothing", "show");
        Assert.Contains("No active object named Nothing", game.Log.ToString());
        Assert.Contains("Scene/Canvas/DbScene_Enterance/Btn_GameStart/Text: Start", game.Log.ToString());
        game.Run("click Btn_GameStart", "click Btn_Class3", "wait 3", "show", "click Btn_Quiz", "wait 3", "show");
        Assert.Contains("Scene/House/Character: at (5.00, 0.00, 2.00) facing 0", game.Log.ToString());
        Assert.Contains("Scene/Canvas/DbScene_Quiz/Window_QuizSelect/Btn_Stage1/Stars1/Star1: [StarEmpty]", game.Log.ToString());
    }
}

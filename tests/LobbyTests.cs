/*
 * Drives the lobby scene with TestGame's scripted input (click, drag, tap, wait) and then reads
 * back the scene state, the objects found, the user data and the sound lines in the game log.
 * Every test starts a fresh game in grade 3's lobby and disposes it at the end. The tests cover
 * switching windows, making furniture from blocks, placing and turning pieces on the floor grid,
 * the gallery, the walking character and the exit box. They share the helpers below for lookups,
 * block counters, sound counts and converting a cell to a screen point.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zensator;
using Zensator.DinoBlock;

public class LobbyTests
{
    /// <summary>
    /// Name of the instantiated list items in the arrangement window, since Unity adds "(Clone)" to
    /// instantiated copies; drag commands address an item by this name.
    /// </summary>
    const string Item = "ListItem_DragFurniture(Clone)";

    /// <summary>A game in grade 3's lobby.</summary>
    static TestGame Start()
    {
        var game = new TestGame();
        // The last wait lets the scene change finish, since tests cast JScene.Current to the lobby
        // right after Start returns.
        game.Run("click Btn_GameStart", "click Btn_Class3", "wait 3");
        return game;
    }

    /// <summary>
    /// Throws InvalidCastException once another scene is current, as after Yes on the exit box.
    /// </summary>
    static DbScene_Lobby Lobby => (DbScene_Lobby)JScene.Current;

    /// <summary>
    /// An object counts as shown exactly when TestGame.Find returns it.
    /// </summary>
    static bool Shown(string name) => TestGame.Find<Transform>(name) != null;

    /// <summary>
    /// Reads the first Text under a block's button, which shows its stock as "X n", for example "X
    /// 20" for squares at the start.
    /// </summary>
    static string Count(string block) => TestGame.Find<Transform>(block).GetComponentInChildren<Text>().text;

    /// <summary>
    /// Counts over the whole log so far, so the numbers add up during a test; the \b keeps "BlockO"
    /// from counting "BlockOX" lines.
    /// </summary>
    static int Sounds(TestGame game, string name) => Regex.Matches(game.Log.ToString(), $@"\[Sound\] {name}\b").Count;

    /// <summary>The screen point of floor cell (x, z), as typed.</summary>
    static string At(int x, int z)
    {
        // Cells lie at y = 0 on whole x and z, so cell (3, 3) is world point (3, 0, 3).
        var p = Camera.main.WorldToScreenPoint(new Vector3(x, 0, z));
        // The casts truncate to whole pixels, and the "x y" form drops straight into drag and tap
        // commands.
        return $"{(int)p.x} {(int)p.y}";
    }

    static bool Free(int x, int z) => GridTile.GetGridInfo(new Vector3(x, 0, z)).IsEmpty;

    /// <summary>
    /// FindObjectsOfType skips inactive objects, so this lists the pieces that are placed right
    /// now.
    /// </summary>
    static BathObject[] Placed => Object.FindObjectsOfType<BathObject>();

    /// <summary>
    /// Counts only active drag items, so an item hidden after its piece is placed drops out of the
    /// count.
    /// </summary>
    static int Items => Object.FindObjectsOfType<DbListItem_DragFurniture>().Length;

    /// <summary>
    /// Drops one square, one rectangle and one triangle into the zones at x 300, 410 and 520 on y
    /// 700, exactly what Furniture_1001 costs, leaving a stock of 19, 49, 14 and 15.
    /// </summary>
    static void MakeChair(TestGame game) => game.Run("click Btn_FurnitureMakingSelection", "click Furniture_1001", "click Btn_Making",
        "drag Square 300 700", "drag Rectangle 410 700", "drag Triangle 520 700", "click Btn_Make");

    [Fact]
    public void EachButtonOpensItsWindowOnceAndTheRankingExitReturnsToNone()
    {
        using var game = Start();
        // The arrays run in parallel: button i opens window i and enters state i.
        string[] windows = { "Window_MakingSelection", "Window_Arrangement", "Window_PictureGallery", "Window_Ranking" };
        string[] buttons = { "Btn_FurnitureMakingSelection", "Btn_FurnitureArrangement", "Btn_PictureGallery", "Btn_Ranking" };
        var states = new[] { eLobbySceneState.FurnitureMakingSelection, eLobbySceneState.FurnitureArrangement, eLobbySceneState.PictureGallery, eLobbySceneState.Ranking };
        for (int i = 0; i < 4; i++)
        {
            game.Run($"click {buttons[i]}");
            Assert.Equal(states[i], Lobby.CurrentState);
            // After each click only one window and its matching Img_Select marker are shown.
            for (int j = 0; j < 4; j++)
            {
                Assert.Equal(i == j, Shown(windows[j]));
                Assert.Equal(i == j, Shown($"Img_Select{j}"));
            }
        }
        // Clicking the open window's button again keeps the choice made inside it, so the name and
        // the frame stay.
        game.Run("click Btn_FurnitureMakingSelection", "click Furniture_1002", "click Btn_FurnitureMakingSelection");
        Assert.Equal("Table", game.Text("Text_SelectedName"));
        Assert.True(Shown("SelectFrame"));
        game.Run("click Btn_Ranking", "click Btn_TempExit");
        Assert.Equal(eLobbySceneState.None, Lobby.CurrentState);
        // DoesNotContain with a predicate fails if Shown is true for any window or marker.
        Assert.DoesNotContain(windows.Concat(Enumerable.Range(0, 4).Select(j => $"Img_Select{j}")), Shown);
    }

    [Fact]
    public void APieceShowsItsCostsAndOneTooDearWarnsAndCannotBeMade()
    {
        using var game = Start();
        // Making with no piece selected raises the warning instead of opening the making window.
        game.Run("click Btn_FurnitureMakingSelection", "click Btn_Making");
        Assert.True(Shown("Text_Warning"));
        // The warning is hidden directly, so the next check shows that choosing an affordable
        // piece doesn't raise it.
        TestGame.Find<Animation_Manager>("Text_Warning").DisableText();
        Assert.False(Shown("Text_Warning"));
        game.Run("click Furniture_1002");
        // Furniture_1002's cost per block kind and its name, as the selection panel shows them.
        Assert.Equal(new[] { "X 1", "X 2", "X 0", "X 1", "Table" },
            new[] { "Text_NeedSquare", "Text_NeedRectangle", "Text_NeedTriangle", "Text_NeedHalfCircle", "Text_SelectedName" }.Select(game.Text));
        Assert.False(Shown("Text_Warning"));
        Assert.Equal(TestGame.Find<Transform>("Furniture_1002").position, TestGame.Find<Transform>("SelectFrame").position);
        game.Run("click Furniture_1004");
        Assert.Equal("Castle", game.Text("Text_SelectedName"));
        // Castle needs 60 rectangles and the user starts with 50, so it warns and Btn_Making
        // leaves the state unchanged.
        Assert.Equal("X 60", game.Text("Text_NeedRectangle"));
        Assert.True(Shown("Text_Warning"));
        game.Run("click Btn_Making");
        Assert.Equal(eLobbySceneState.FurnitureMakingSelection, Lobby.CurrentState);
        Assert.False(Shown("Window_Making"));
    }

    [Fact]
    public void EachBlockGoesIntoItsZoneAndMakeTakesTheBlocksAndKeepsThePiece()
    {
        using var game = Start();
        game.Run("click Btn_FurnitureMakingSelection", "click Furniture_1001", "click Btn_Making");
        Assert.Equal(eLobbySceneState.FurnitureMaking, Lobby.CurrentState);
        Assert.True(Shown("Img_Select0"));
        Assert.False(Shown("Btn_Make"));
        Assert.Equal(new[] { "X 20", "X 50", "X 15", "X 15" }, new[] { "Square", "Rectangle", "Triangle", "HalfCircle" }.Select(Count));
        // 900 900 hits no zone, so the drop plays BlockX and the stock stays at 20.
        game.Run("drag Square 900 900");
        Assert.Equal(1, Sounds(game, "BlockX"));
        Assert.Equal("X 20", Count("Square"));
        // Each accepted drop plays BlockO, and the stock falls when the block goes in, not at
        // Make.
        game.Run("drag Square 300 700", "drag Rectangle 410 700");
        Assert.Equal(2, Sounds(game, "BlockO"));
        Assert.Equal("X 19", Count("Square"));
        Assert.False(Shown("Btn_Make"));
        game.Run("drag Triangle 520 700");
        Assert.True(Shown("Btn_Make"));
        game.Run("click Btn_Make");
        // One square, one rectangle and one triangle are spent: 20-1, 50-1, 15-1, 15.
        Assert.Equal(new[] { 19, 49, 14, 15 }, DbNetDataCenter.User.BlockCounts);
        Assert.Equal(new[] { "1001" }, DbNetDataCenter.User.Furnitures);
        Assert.Equal(eLobbySceneState.FurnitureMakingSelection, Lobby.CurrentState);
    }

    [Fact]
    public void ZonesTakeOnlyTheirKindOnceLeavingKeepsTheBlocksAndItemsReflectWhatIsLeft()
    {
        using var game = Start();
        // Leaves one half circle, exactly what one Furniture_1002 needs.
        DbNetDataCenter.User.BlockCounts[3] = 1;
        // The square zone at x 300 refuses the rectangle and, once filled, the second square,
        // which gives the two BlockX plays.
        game.Run("click Btn_FurnitureMakingSelection", "click Furniture_1002", "click Btn_Making",
            "drag Rectangle 300 700", "drag Square 300 700", "drag Square 300 700");
        Assert.Equal(2, Sounds(game, "BlockX"));
        Assert.Equal(new[] { "X 19", "X 50" }, new[] { "Square", "Rectangle" }.Select(Count));
        // Leaving the making state empties the playground and returns the placed square, so the
        // stock is 20, 50, 15, 1 again.
        game.Run("click Btn_FurnitureArrangement");
        Assert.Equal(0, FurnitureMakingPlayGroundRoot._global_tm.childCount);
        Assert.Equal(new[] { 20, 50, 15, 1 }, DbNetDataCenter.User.BlockCounts);

        game.Run("click Btn_FurnitureMakingSelection", "click Furniture_1002", "click Btn_Making");
        Assert.Equal(1, FurnitureMakingPlayGroundRoot._global_tm.childCount);
        // Furniture_1002 takes one square, two rectangles (zones 410 and 520) and one half circle,
        // leaving 19, 48, 15, 0.
        game.Run("drag Square 300 700", "drag Rectangle 410 700", "drag Rectangle 520 700", "drag HalfCircle 630 700", "click Btn_Make");
        Assert.Equal(new[] { 19, 48, 15, 0 }, DbNetDataCenter.User.BlockCounts);
        // IsMake follows the stock: with no half circle left, 1002 can't be made, but 1001 still
        // can.
        Assert.False(TestGame.Find<DbListItem_Furniture>("Furniture_1002").IsMake);
        Assert.True(TestGame.Find<DbListItem_Furniture>("Furniture_1001").IsMake);
        game.Run("click Furniture_1002");
        Assert.True(Shown("Text_Warning"));

        game.Run("click Furniture_1001");
        // The squares are zeroed after 1001 is selected, so the making window still opens.
        DbNetDataCenter.User.BlockCounts[0] = 0;
        game.Run("click Btn_Making", "drag Square 300 700");
        // With no square in stock the drop is refused: the counter stays "X 0" and BlockO stays at
        // 5 (one from the first round, four from the second).
        Assert.Equal(("X 0", 5), (Count("Square"), Sounds(game, "BlockO")));
    }

    [Fact]
    public void TheArrangementListsTheMadePieceAndADragPlacesIt()
    {
        using var game = Start();
        MakeChair(game);
        game.Run("click Btn_FurnitureArrangement");
        var item = TestGame.Find<DbListItem_DragFurniture>(Item);
        Assert.Equal("1001", item._key);
        game.Run($"drag {Item} 755 383");
        var piece = Assert.Single(Placed);
        Assert.Equal(new Vector3(3, 0, 3), piece.transform.position);
        Assert.False(Free(3, 3));
        // The list item is hidden, not destroyed, once its piece is placed.
        Assert.False(item.gameObject.activeSelf);
        game.Run("click Btn_PictureGallery", "click Btn_FurnitureArrangement");
        // Reopening the arrangement builds the list again without the placed piece.
        Assert.Equal(0, Items);
    }

    [Fact]
    public void ATapOnAPieceShowsItsButtonsRotateTurnsItAndRollBackReturnsIt()
    {
        using var game = Start();
        MakeChair(game);
        // The tap on the drop point selects the placed piece.
        game.Run("click Btn_FurnitureArrangement", $"drag {Item} 755 383", "tap 755 383");
        Assert.True(Shown("Btn_Rotate") && Shown("Btn_RollBack"));
        var piece = Assert.Single(Placed);
        game.Run("click Btn_Rotate");
        // Compares to three decimal places, since eulerAngles come back as floats.
        Assert.Equal(90f, piece.transform.eulerAngles.y, 3);
        game.Run("click Btn_RollBack");
        Assert.Empty(Placed);
        Assert.True(Free(3, 3));
        Assert.Equal(1, Items);
        Assert.False(Shown("GlobalButton"));
    }

    [Fact]
    public void PiecesNeedFreeCellsOnTheGridToBePlacedOrTurned()
    {
        using var game = Start();
        // Three more 1001 pieces and one 1003, the three-cell piece the test calls the bed.
        DbNetDataCenter.User.Furnitures.AddRange(new[] { "1001", "1003", "1001", "1001" });
        // The drop at 1850 600 places nothing, and the drop on cell (11, 11) places one piece.
        game.Run("click Btn_FurnitureArrangement", $"drag {Item} 1850 600", $"drag {Item} {At(11, 11)}");
        Assert.Single(Placed);
        // Only one of these drops lands a piece: the bed, across cells (8, 11) to (10, 11).
        game.Run($"drag {Item} {At(11, 0)}", $"drag {Item} {At(9, 11)}", $"drag {Item} {At(8, 11)}", $"drag {Item} {At(10, 11)}");
        var bed = Assert.Single(Placed, p => p.cell_count == 3);
        Assert.Equal(2, Placed.Length);
        Assert.False(Free(8, 11) || Free(9, 11) || Free(10, 11));
        Assert.Equal(2, Items);

        // The bed's turns need (8,10) (8,9), then (7,11) (6,11); the third leaves the grid.
        game.Run($"drag {Item} {At(8, 9)}", $"drag {Item} {At(7, 11)}", $"tap {At(8, 11)}", "click Btn_Rotate");
        Assert.Equal(4, Placed.Length);
        Assert.Equal(0f, bed.transform.eulerAngles.y, 3);
        Assert.False(Free(9, 11) || Free(10, 11) || Free(8, 9) || Free(7, 11));
        game.Run($"tap {At(7, 11)}", "click Btn_RollBack");
        Assert.True(Free(7, 11));
        Assert.Equal(1, Items);
        // With (7, 11) free again, the rotate ends at 180°, which moves the bed onto (6, 11) to
        // (8, 11) and frees (9, 11) and (10, 11).
        game.Run($"tap {At(8, 11)}", "click Btn_Rotate");
        Assert.Equal(180f, bed.transform.eulerAngles.y, 3);
        Assert.False(Free(8, 11) || Free(7, 11) || Free(6, 11) || Free(8, 9));
        Assert.True(Free(9, 11) && Free(10, 11) && Free(8, 10));
        // The bed is still selected, so RollBack removes it and its item joins the one returned
        // before.
        game.Run("click Btn_RollBack");
        Assert.Equal(2, Placed.Length);
        Assert.True(Free(8, 11) && Free(7, 11) && Free(6, 11));
        Assert.Equal(2, Items);
    }

    [Fact]
    public void TheGalleryShowsEachMadePieceOnce()
    {
        using var game = Start();
        MakeChair(game);
        // Leaving and reopening the gallery must not add a second picture.
        game.Run("click Btn_PictureGallery", "click Btn_FurnitureArrangement", "click Btn_PictureGallery");
        var picture = Assert.Single(TestGame.Find<Transform>("Pictures").GetComponentsInChildren<DbListItem_Picture>());
        Assert.Same(Resources.Load<Sprite>("01. Texture/Furniture/1001"), picture.Icon.sprite);
    }

    [Fact]
    public void ATapOnTheFloorWalksTheCharacterThereAndPlaysTheParticle()
    {
        using var game = Start();
        // The tap lands on floor cell (5, 5), and the wait lets the walk finish.
        game.Run("tap 923 512", "wait 2");
        Assert.Equal(new Vector3(5, 0, 5), Lobby._character.transform.position);
        Assert.True(Lobby._click_way_particle.isPlaying);
        Assert.Equal(new Vector3(5, 0, 5), Lobby._click_way_particle.transform.position);
    }

    [Fact]
    public void AnOpenWindowStopsTheWalkAndATakenCellSendsItToTheNearestFreeDiagonal()
    {
        using var game = Start();
        // With the ranking window open the tap doesn't move the character, which stays at (5, 0,
        // 2).
        game.Run("click Btn_Ranking", "tap 923 512", "wait 2");
        Assert.Equal(new Vector3(5, 0, 2), Lobby._character.transform.position);
        // Marking (5, 5) as taken makes the same tap end on (6, 4), diagonal to it.
        GridTile.GetGridInfo(new Vector3(5, 0, 5)).IsEmpty = false;
        game.Run("click Btn_TempExit", "tap 923 512", "wait 2");
        Assert.Equal(new Vector3(6, 0, 4), Lobby._character.transform.position);
    }

    [Fact]
    public void ExitOpensTheBoxNoClosesItAndYesGoesToTheEntrance()
    {
        using var game = Start();
        Assert.False(Shown("MessageBox"));
        game.Run("click Btn_Exit");
        Assert.True(Shown("MessageBox"));
        game.Run("click Btn_No", "wait 3");
        Assert.False(Shown("MessageBox"));
        Assert.Equal("DbScene_Lobby", JScene.Current.Name);
        // Yes moves to the scene named DbScene_Enterance.
        game.Run("click Btn_Exit", "click Btn_Yes", "wait 3");
        Assert.False(Shown("MessageBox"));
        Assert.Equal("DbScene_Enterance", JScene.Current.Name);
    }
}

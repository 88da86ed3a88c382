/*
 * Checks framework and game components built by hand from bare GameObjects rather than a scene:
 * scene groups and lookups, small UI helpers, mouse drags that turn the actor and camera,
 * furniture cloning and saving, walking and grid cells, drop zones with blocks, and the quiz
 * timer. The helpers Off, Near and Set come from FrameworkTests through the static import. Drag,
 * Place, Zone and Block build inputs for the tests here. Objects are often created inactive so
 * their fields can be set before they wake, and time moves through Engine.Step and Host.Wait.
 */
using System;
using System.Linq;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Zensator;
using Zensator.DinoBlock;
using static FrameworkTests;

public class FrameworkComponentTests
{
    [Fact]
    public void GroupsLookupsAndSmallUiPieces()
    {
        using var game = new TestGame(build: false);
        // Adding a JScene is expected to make it the current scene at once.
        var scene = new GameObject("Scene").AddComponent<JScene>();
        Assert.Same(scene, JScene.Current);
        scene.AddGroupGameObject("Units");
        var unit = new GameObject("Unit");
        var leaf = Off("Leaf", unit.transform).transform;
        scene.AttachToGroup("Units", unit);
        var group = scene.GetGroupGameObject("Units");
        Assert.True(group.transform.parent == scene.transform && unit.transform.parent == group.transform);
        // A second "Leaf" sits directly under the scene. FindTransform is expected to return the
        // nested one inside the earlier-added group, and never the transform the search starts
        // from.
        Off("Leaf", scene.transform);
        Assert.Same(leaf, scene.gameObject.FindTransform("Leaf"));
        Assert.Null(scene.transform.FindTransform("Scene"));
        // ClearGroups drops the group from the lookup at once, but the objects are only gone after
        // a step. The unit goes with its group, leaving the direct Leaf as the one child.
        scene.ClearGroups();
        Assert.Null(scene.GetGroupGameObject("Units"));
        Engine.Step();
        Assert.True(unit == null && scene.transform.childCount == 1);

        // Indexing an absent first key is expected to create its inner dictionary, so the
        // assignment needs no prior add. Enumeration then yields one pair per first key.
        var multi = new MultiKeyDictionary<string, int, string>();
        Assert.False(multi.ContainsKey("a", 1));
        Assert.Empty(multi);
        multi["a"][1] = "x";
        Assert.True(multi.ContainsKey("a", 1) && !multi.ContainsKey("a", 2));
        Assert.Equal("x", Assert.Single(multi).Value[1]);

        var spin = new GameObject("Spin", typeof(RectTransform)).AddComponent<JRotateUI>();
        spin.Speed = 90;
        var cursor = spin.gameObject.AddComponent<DbMouseCursor>();
        Assert.Same(cursor, DbMouseCursor.Instance);
        // At a speed of 90, one second turns the object 90 degrees about z. The cursor component
        // moves the same object onto the mouse position.
        Input.mousePosition = new Vector3(300, 200, 0);
        Host.Wait(1f);
        Assert.True(spin.transform.rotation == Quaternion.Euler(0, 0, 90) && spin.transform.position == new Vector3(300, 200, 0));

        // The expected "10110" reads Root on, Panel off, Popup on, Stop on, Ok off.
        var parts = new[] { Off("Root"), Off("Panel"), Off("Popup"), Off("Stop"), Off("Ok") };
        var anim = spin.gameObject.AddComponent<DdWindow_CorrectAnim>();
        anim.ResultRoot = parts[0];
        anim.ResultList = new[] { parts[1] };
        anim.ActiveResult();
        var success = spin.gameObject.AddComponent<DdWindow_Success>();
        success.Popup = parts[2];
        success.Images = new[] { parts[3], parts[4] };
        success.ActivePopup();
        Assert.Equal("10110", string.Concat(parts.Select(p => p.activeSelf ? 1 : 0)));

        // Index 2 is read as the triangle count, so enabling the item shows "X 7". A ChangeText
        // for Square leaves the text alone; one for Triangle rereads the new array and shows "X
        // 9".
        DbNetDataCenter.InitVirtualDatas();
        DbNetDataCenter.User.BlockCounts[2] = 7;
        var item = Off("Triangle");
        var count = item.AddComponent<DbMyBlockUI>()._has_count = item.AddComponent<Text>();
        item.SetActive(true);
        Assert.Equal("X 7", count.text);
        DbNetDataCenter.User.BlockCounts = new[] { 1, 1, 9, 1 };
        JEventHandler.ExecuteEvent(item, "ChangeText", eBlockType.Square);
        Assert.Equal("X 7", count.text);
        JEventHandler.ExecuteEvent(item, "ChangeText", eBlockType.Triangle);
        Assert.Equal("X 9", count.text);
    }

    /// <summary>A frame at `from`, press, move to `to`, release, then a move 30 px on with the button up.</summary>
    static void Drag(int button, float from, float to)
    {
        // Button state changes only on odd frames: pressed on frame 1, released on frame 3. The
        // move on frame 4 therefore shows that nothing turns once the button is up.
        for (int i = 0; i < 5; i++)
        {
            Input.mousePosition = new Vector3(i < 2 ? from : i < 4 ? to : to + 30, 540, 0);
            if (i % 2 == 1) Input.SetMouseButton(button, i == 1);
            Engine.Step();
        }
    }

    [Fact]
    public void ActorAndCameraTurnOnlyOnTheirDrags()
    {
        using var game = new TestGame(build: false);
        var camera = Off("Camera");
        camera.tag = "MainCamera";
        // The camera object stays inactive until Setting is assigned, so the controller has it
        // when it wakes.
        var view = camera.AddComponent<Camera>().gameObject.AddComponent<DbCameraController_House>();
        view.Setting = new DbCameraController_QuarterView.NSetting();
        camera.SetActive(true);
        Assert.Same(view, DbCameraController_House.Instance);
        var actor = new GameObject("Actor").AddComponent<DbMainActor>();
        new GameObject("Box", typeof(BoxCollider)).transform.position = new Vector3(0, 0, 5);

        // A 3-pixel left drag starting at x 960 is expected to turn the actor 5 degrees about y. A
        // 10-pixel drag starting at x 100 leaves it unturned.
        Drag(0, 960, 963);
        Assert.True(actor.transform.rotation == Quaternion.Euler(0, 5, 0));
        actor.ResetRotation();
        Drag(0, 100, 110);
        Assert.True(actor.transform.rotation == Quaternion.identity);

        // A 100-pixel right drag is expected to yaw the camera by 10 * 10 / 60, about 1.67
        // degrees. With an EventSystem and a 4000-pixel UI panel over the screen, the same drag
        // must leave the yaw unchanged.
        Drag(1, 960, 1060);
        Assert.Equal(10f * 10f / 60f, camera.transform.eulerAngles.y, 2);
        new GameObject("EventSystem").AddComponent<EventSystem>();
        ((RectTransform)new GameObject("Panel", typeof(RectTransform), typeof(Canvas), typeof(Image)).transform).sizeDelta = new Vector2(4000, 4000);
        Drag(1, 1160, 1260);
        Assert.Equal(10f * 10f / 60f, camera.transform.eulerAngles.y, 2);
    }

    /// <summary>DbFurniture.Instantiate is internal.</summary>
    static DbFurniture Place(DbFurniture f, Vector3 position, Quaternion rotation, Transform parent = null) => (DbFurniture)typeof(DbFurniture)
        .GetMethod("Instantiate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { position, rotation, parent });

    [Fact]
    public void FurnitureIsClonedFromItsTemplateTurnedAndSaved()
    {
        using var game = new TestGame(build: false);
        var assets = Off("Assets");
        // The template lies under an offset, inactive Assets object. The manager is expected to
        // find it by object name and to return null for an unknown name.
        assets.transform.position = new Vector3(30, 0, 40);
        var template = Off("Chair", assets.transform);
        var model = new GameObject("Model", typeof(MeshRenderer)).transform;
        model.SetParent(template.transform);
        model.localPosition = new Vector3(0.5f, 1, 0);
        model.localScale = new Vector3(1, 2, 1);
        var chair = template.AddComponent<DbFurniture>();
        assets.AddComponent<DbAssetManager>();
        assets.SetActive(true);
        Assert.Same(chair, DbAssetManager.GetFurnitureAsset("Chair"));
        Assert.Null(DbAssetManager.GetFurnitureAsset("Sofa"));

        var room = new GameObject("Room").transform;
        room.position = new Vector3(10, 0, 0);
        // The clone is placed at local (2,0,3) under the room, turned 90 degrees, and active while
        // the template stays inactive. The model sits at local (0.5,1,0) with scale (1,2,1), yet
        // the box is expected centered at (0,1,0) with size (1,2,1).
        var placed = Place(chair, new Vector3(2, 0, 3), Quaternion.Euler(0, 90, 0), room);
        Assert.True(placed != chair && placed.AssetName == "Chair" && placed.gameObject.activeInHierarchy && !template.activeSelf && placed.transform.parent == room);
        Near(new Vector3(2, 0, 3), placed.transform.localPosition);
        Near(new Vector3(0, 1, 0), placed.BoundingBox.center);
        Near(new Vector3(1, 2, 1), placed.BoundingBox.size);
        // After a second model is attached and a step runs, the collider is expected to grow to a
        // height of 2.5.
        placed.AttachModel(new GameObject("Cushion", typeof(MeshRenderer)), false);
        Engine.Step();
        Near(new Vector3(1, 2.5f, 1), placed.GetComponent<BoxCollider>().size);
        // With no parent given, the clone is expected to land under the assets object.
        Assert.Same(assets.transform, Place(chair, Vector3.zero, Quaternion.identity).transform.parent);
        // Each SnapRotate adds 45 degrees: 90, 135 and so on up to 405, which compares equal to 45
        // as a quaternion.
        for (int i = 0; i < 8; i++)
        {
            Assert.True(placed.transform.localRotation == Quaternion.Euler(0, 90 + 45 * i, 0));
            placed.SnapRotate();
        }

        // The clone writes and the template reads, so the layer is shown to survive the binary
        // round trip at DbBase.FileVersion.
        placed.Layer = eBackgroundLayer.Floor;
        var stream = new MemoryStream();
        Assert.True(placed.WriteStream(new BinaryWriter(stream)));
        stream.Position = 0;
        Assert.True(chair.ReadStream(DbBase.FileVersion, new BinaryReader(stream)));
        Assert.Equal(eBackgroundLayer.Floor, chair.Layer);
    }

    [Fact]
    public void CharacterWalksToItsTargetAndGridCellsAreShared()
    {
        using var game = new TestGame(build: false);
        var walker = new GameObject("Character").AddComponent<Character>();
        var animator = walker.animator = walker.gameObject.AddComponent<Animator>();
        // A target equal to the current position keeps Sit. A target 2 units away is covered at
        // about 2 units per second: x is near 1 after 0.5 s, and by 1.1 s the walker has arrived,
        // is Idle and faces +x.
        animator.SetTrigger("Sit");
        walker.SetTargetPos(Vector3.zero);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Sit"));
        walker.SetTargetPos(new Vector3(2, 0, 0));
        Host.Wait(0.5f);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Walk") && Math.Abs(walker.transform.position.x - 1) < 0.1f);
        Host.Wait(0.6f);
        Assert.True(walker.transform.position == new Vector3(2, 0, 0) && animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
        Near(Vector3.right, walker.transform.forward, 0.01f);

        GameObject Floor()
        {
            var floor = new GameObject("Grid");
            floor.transform.position = new Vector3(-0.5f, 0, -0.5f);
            floor.AddComponent<Grid>();
            floor.AddComponent<GridTile>();
            return floor;
        }
        var grid = Floor();
        var cell = GridTile.GetGridInfo(new Vector3(3.2f, 0, 4.9f));
        Assert.Equal((3, 5), (cell.CellIndex, cell.Line));
        Near(new Vector3(3, 0, 5), cell._pos);
        Assert.Same(cell, GridTile.GetGridInfo(new Vector3Int(3, 5, 0)));
        Assert.True(GridTile.GetGridInfo(new Vector3(-1, 0, 0)) == null && GridTile.GetGridInfo(new Vector3Int(0, 12, 0)) == null);
        cell.IsEmpty = false;
        // An empty array gives false. With the occupied cell, MoveOutCellInfo gives true and marks
        // the cell empty again.
        Assert.False(GridTile.MoveOutCellInfo(new Data_Cell[0]));
        Assert.True(GridTile.MoveOutCellInfo(new[] { cell }) && cell.IsEmpty);
        // The cell is marked occupied again before the grid is destroyed, to show that cells are
        // not carried over: a new grid starts with the cell empty.
        cell.IsEmpty = false;
        UnityEngine.Object.Destroy(grid);
        Engine.Step();
        Assert.Null(GridTile.GetGridInfo(new Vector3(3, 0, 5)));
        Floor();
        Assert.True(GridTile.GetGridInfo(new Vector3(3, 0, 5)).IsEmpty);
    }

    static T Zone<T>(eBlockType type, float x, float half) where T : DotLine_Block
    {
        // The zone is built inactive at (x,100), with four Corner children at plus or minus half
        // on each axis, and is activated only once the corners exist.
        var go = Off("Zone");
        go.transform.position = new Vector3(x, 100, 0);
        var zone = go.AddComponent<T>();
        zone._type = type;
        foreach (var (cx, cy) in new[] { (-1, 1), (1, 1), (1, -1), (-1, -1) })
            Off("Corner", go.transform).transform.position = new Vector3(x + cx * half, 100 + cy * half, 0);
        go.SetActive(true);
        return zone;
    }

    static Drag_Block Block()
    {
        var block = new GameObject("Block", typeof(RectTransform)).AddComponent<Drag_Block>();
        (block._image = block.gameObject.AddComponent<Image>()).color = new Color(1, 1, 1, 0);
        return block;
    }

    [Fact]
    public void ZonesTakePointsInsideAndBlocksTweenInOrOut()
    {
        using var game = new TestGame(build: false);
        // Zone state is static, so it is cleared before zones are built.
        DotLine_Block.ClearBlocks();
        var square = Zone<DotLine_Block>(eBlockType.Square, 100, 40);
        var round = Zone<DotLine_Block_Half_Circle>(eBlockType.HalfCircle, 500, 100);
        // The square is centered at (100,100) with half-size 40: (130,70) is inside, (150,100) is
        // outside, and the edge point (140,100) also counts as outside. For the half circle at
        // (500,100), (540,140) counts but (570,100), level with its center, does not.
        Assert.True(square.CheckToZone(new Vector3(130, 70, 0)));
        Assert.False(square.CheckToZone(new Vector3(150, 100, 0)));
        Assert.False(square.CheckToZone(new Vector3(140, 100, 0)));
        Assert.True(round.CheckToZone(new Vector3(540, 140, 0)));
        Assert.False(round.CheckToZone(new Vector3(570, 100, 0)));
        // A point that lies only in the half-circle zone is rejected when asked for as a Square.
        Assert.False(DotLine_Block.CheckToZone(new Vector3(500, 100, 0), eBlockType.Square));

        int made = 0;
        Action count = () => made++;
        JEventHandler.RegisterEvent("ActiveMakeButton", count);
        // The zone is turned 30 degrees; Equip is expected to tween the block onto its position
        // and rotation and to full alpha within half a second.
        square.transform.rotation = Quaternion.Euler(0, 0, 30);
        var block = Block();
        Assert.True(DotLine_Block.CheckToZone(new Vector3(110, 90, 0), eBlockType.Square));
        DotLine_Block.Equip(block);
        Assert.Equal(0, made);
        Host.Wait(0.5f);
        Near(square.transform.position, block.transform.position);
        Assert.True(block.transform.rotation == square.transform.rotation && block._image.color.a > 0.99f);
        Assert.True(DotLine_Block.CheckToZone(new Vector3(520, 100, 0), eBlockType.HalfCircle));
        DotLine_Block.Equip(Block());
        JEventHandler.UnregisterEvent("ActiveMakeButton", count);
        // ActiveMakeButton fires once, only after the second zone is filled, and a filled square
        // zone no longer accepts points.
        Assert.True(made == 1 && DotLine_Block.IsCompletion);
        Assert.False(DotLine_Block.CheckToZone(new Vector3(110, 90, 0), eBlockType.Square));

        var wrong = Block();
        // Wrong is expected to fade the block in by 0.5 s, fade it out with its rotation reset by
        // 1.4 s, and destroy it by 1.6 s.
        wrong.Wrong();
        Host.Wait(0.5f);
        Assert.True(wrong._image.color.a > 0.99f);
        Host.Wait(0.9f);
        Assert.True(wrong != null && wrong._image.color.a < 0.1f && wrong.transform.rotation == Quaternion.identity);
        Host.Wait(0.2f);
        Assert.True(wrong == null);
    }

    [Fact]
    public void TimerShowsMinutesCountsDownAndTimesOutOnce()
    {
        using var game = new TestGame(build: false);
        var go = Off("Timer");
        var timer = go.AddComponent<UI_Timer>();
        var text = Off("Text_Time", go.transform).AddComponent<Text>();
        go.SetActive(true);
        Assert.Same(text, timer._text_time);
        // 125.7 s shows as "02:05", so partial seconds are dropped. After the restart at 61.5 s
        // and one second, 60.5 s left shows "01:00".
        timer.StartTimer(125.7f);
        Assert.Equal("02:05", text.text);
        timer.StartTimer(61.5f);
        int timeouts = 0;
        Action count = () => timeouts++;
        JEventHandler.RegisterEvent("QuizTimeOut", count);
        Host.Wait(1f);
        Assert.Equal("01:00", text.text);
        // At 61 s, 0.5 s is left: the text reads "00:00" but no timeout yet. One more second
        // raises QuizTimeOut once and stops the timer, and a further second adds none.
        Host.Wait(60f);
        Assert.Equal(("00:00", 0), (text.text, timeouts));
        Host.Wait(1f);
        Assert.Equal(("00:00", 1, true), (text.text, timeouts, timer._is_stop));
        Host.Wait(1f);
        JEventHandler.UnregisterEvent("QuizTimeOut", count);
        Assert.Equal(1, timeouts);
    }
}

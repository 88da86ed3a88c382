using System;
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
    public void SceneGroupsHoldObjectsUntilClearedAndLookupsFindByName()
    {
        using var game = new TestGame(build: false);
        var scene = new GameObject("Scene").AddComponent<JScene>();
        Assert.Same(scene, JScene.Current);
        scene.AddGroupGameObject("Units");
        var unit = new GameObject("Unit");
        new GameObject("Leaf").transform.SetParent(unit.transform);
        scene.AttachToGroup("Units", unit);
        var group = scene.GetGroupGameObject("Units");
        Assert.Same(scene.transform, group.transform.parent);
        Assert.Same(group.transform, unit.transform.parent);
        new GameObject("Leaf").transform.SetParent(scene.transform);
        Assert.Same(unit.transform.GetChild(0), scene.gameObject.FindTransform("Leaf"));
        Assert.Null(scene.transform.FindTransform("Scene"));
        scene.ClearGroups();
        Assert.Null(scene.GetGroupGameObject("Units"));
        Engine.Step();
        Assert.True(group == null && unit == null);
        Assert.Equal(1, scene.transform.childCount);

        var multi = new MultiKeyDictionary<string, int, string>();
        Assert.False(multi.ContainsKey("a", 1));
        Assert.Empty(multi);
        multi["a"][1] = "x";
        Assert.True(multi.ContainsKey("a", 1));
        Assert.False(multi.ContainsKey("a", 2));
        Assert.Equal("x", Assert.Single(multi).Value[1]);
    }

    [Fact]
    public void UiPiecesSpinFollowTheMouseShowTheirPartsAndTheirBlockCount()
    {
        using var game = new TestGame(build: false);
        var spin = new GameObject("Spin", typeof(RectTransform)).AddComponent<JRotateUI>();
        spin.Speed = 90;
        var cursor = new GameObject("Cursor", typeof(RectTransform)).AddComponent<DbMouseCursor>();
        Assert.Same(cursor, DbMouseCursor.Instance);
        Input.mousePosition = new Vector3(300, 200, 0);
        Host.Wait(1f);
        Assert.True(spin.transform.rotation == Quaternion.Euler(0, 0, 90));
        Near(new Vector3(300, 200, 0), cursor.transform.position);

        var anim = new GameObject("Anim").AddComponent<DdWindow_CorrectAnim>();
        anim.ResultRoot = Off("Root");
        anim.ResultList = new[] { Off("Panel") };
        anim.ActiveResult();
        Assert.True(anim.ResultRoot.activeSelf && !anim.ResultList[0].activeSelf);
        var success = new GameObject("Success").AddComponent<DdWindow_Success>();
        success.Popup = Off("Popup");
        success.Images = new[] { Off("Stop"), Off("Ok") };
        success.ActivePopup();
        Assert.True(success.Popup.activeSelf && success.Images[0].activeSelf && !success.Images[1].activeSelf);

        DbNetDataCenter.InitVirtualDatas();
        DbNetDataCenter.User.BlockCounts[2] = 7;
        var item = Off("Triangle");
        var blocks = item.AddComponent<DbMyBlockUI>();
        blocks._has_count = new GameObject("Count").AddComponent<Text>();
        item.SetActive(true);
        Assert.Equal("X 7", blocks._has_count.text);
        DbNetDataCenter.User.BlockCounts = new[] { 1, 1, 9, 1 };
        JEventHandler.ExecuteEvent(item, "ChangeText", eBlockType.Square);
        Assert.Equal("X 7", blocks._has_count.text);
        JEventHandler.ExecuteEvent(item, "ChangeText", eBlockType.Triangle);
        Assert.Equal("X 9", blocks._has_count.text);
    }

    static void Mouse(float x, int button = 0, bool? press = null)
    {
        Input.mousePosition = new Vector3(x, 540, 0);
        if (press.HasValue) Input.SetMouseButton(button, press.Value);
        Engine.Step();
    }

    [Fact]
    public void TheActorTurnsWhileDraggedFromAHitAndTheCameraOnARightDragOffTheUi()
    {
        using var game = new TestGame(build: false);
        var camera = Off("Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        var view = camera.AddComponent<DbCameraController_House>();
        view.Setting = new DbCameraController_QuarterView.NSetting();
        camera.SetActive(true);
        Assert.Same(view, DbCameraController_House.Instance);
        var actor = new GameObject("Actor").AddComponent<DbMainActor>();
        actor.RotSpeed = 10;
        new GameObject("Box").AddComponent<BoxCollider>().transform.position = new Vector3(0, 0, 5);

        Mouse(960, 0, true);
        Mouse(963);
        Mouse(963, 0, false);
        Mouse(990);
        Assert.True(actor.transform.rotation == Quaternion.Euler(0, 30, 0));
        actor.ResetRotation();
        Mouse(100, 0, true);
        Mouse(110, 0, false);
        Assert.True(actor.transform.rotation == Quaternion.identity);

        Mouse(960);
        Mouse(960, 1, true);
        Mouse(1060);
        Mouse(1060, 1, false);
        Assert.Equal(10f * 10f / 60f, camera.transform.eulerAngles.y, 2);
        Mouse(1160);
        new GameObject("EventSystem").AddComponent<EventSystem>();
        ((RectTransform)new GameObject("Panel", typeof(RectTransform), typeof(Canvas), typeof(Image)).transform).sizeDelta = new Vector2(4000, 4000);
        Mouse(1160, 1, true);
        Mouse(1260);
        Mouse(1260, 1, false);
        Assert.Equal(10f * 10f / 60f, camera.transform.eulerAngles.y, 2);
    }

    /// <summary>DbFurniture.Instantiate is internal to the game's assembly.</summary>
    static DbFurniture Place(DbFurniture f, Vector3 position, Quaternion rotation, Transform parent = null) => (DbFurniture)typeof(DbFurniture)
        .GetMethod("Instantiate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { position, rotation, parent });

    [Fact]
    public void FurnitureTemplatesAreFoundByNameClonedInPlaceTurnedInSteadsAndSaveTheirLayer()
    {
        using var game = new TestGame(build: false);
        var assets = Off("Assets");
        var template = Off("Chair", assets.transform);
        var model = new GameObject("Model");
        model.AddComponent<MeshRenderer>();
        model.transform.SetParent(template.transform);
        model.transform.localPosition = new Vector3(0, 1, 0);
        model.transform.localScale = new Vector3(1, 2, 1);
        var chair = template.AddComponent<DbFurniture>();
        assets.AddComponent<DbAssetManager>();
        assets.SetActive(true);
        Assert.Same(chair, DbAssetManager.GetFurnitureAsset("Chair"));
        Assert.Null(DbAssetManager.GetFurnitureAsset("Sofa"));

        var room = new GameObject("Room").transform;
        room.position = new Vector3(10, 0, 0);
        var placed = Place(chair, new Vector3(2, 0, 3), Quaternion.Euler(0, 90, 0), room);
        Assert.True(placed != chair && placed.gameObject.activeInHierarchy && !template.activeSelf);
        Assert.Equal("Chair", placed.AssetName);
        Assert.Same(room, placed.transform.parent);
        Near(new Vector3(2, 0, 3), placed.transform.localPosition);
        Near(new Vector3(0, 1, 0), placed.BoundingBox.center);
        Near(new Vector3(1, 2, 1), placed.BoundingBox.size);
        Assert.Same(assets.transform, Place(chair, Vector3.zero, Quaternion.identity).transform.parent);
        placed.SnapRotate();
        placed.SnapRotate();
        Assert.True(placed.transform.localRotation == Quaternion.Euler(0, 180, 0));
        for (int i = 0; i < 6; i++) placed.SnapRotate();
        Assert.True(placed.transform.localRotation == Quaternion.Euler(0, 90, 0));

        placed.Layer = eBackgroundLayer.Floor;
        var stream = new MemoryStream();
        Assert.True(placed.WriteStream(new BinaryWriter(stream)));
        stream.Position = 0;
        Assert.True(chair.ReadStream(DbBase.FileVersion, new BinaryReader(stream)));
        Assert.Equal(eBackgroundLayer.Floor, chair.Layer);
    }

    [Fact]
    public void TheCharacterTurnsAndWalksToItsTargetAndGridCellsAreSharedInsideTheFloor()
    {
        using var game = new TestGame(build: false);
        var walker = new GameObject("Character").AddComponent<Character>();
        walker.animator = walker.gameObject.AddComponent<Animator>();
        walker.animator.SetTrigger("Sit");
        walker.SetTargetPos(Vector3.zero);
        Assert.True(walker.animator.GetCurrentAnimatorStateInfo(0).IsName("Sit"));
        walker.SetTargetPos(new Vector3(2, 0, 0));
        Host.Wait(0.5f);
        Assert.InRange(walker.transform.position.x, 0.9f, 1.1f);
        Assert.True(walker.animator.GetCurrentAnimatorStateInfo(0).IsName("Walk"));
        Host.Wait(0.6f);
        Assert.Equal(new Vector3(2, 0, 0), walker.transform.position);
        Near(Vector3.right, walker.transform.forward, 0.01f);
        Assert.True(walker.animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"));

        var grid = Off("Grid");
        grid.transform.position = new Vector3(-0.5f, 0, -0.5f);
        grid.AddComponent<Grid>();
        grid.AddComponent<GridTile>();
        grid.SetActive(true);
        var cell = GridTile.GetGridInfo(new Vector3(3.2f, 0, 4.9f));
        Assert.Equal((3, 5, 0f), (cell.CellIndex, cell.Line, cell._pos.y));
        Near(new Vector3(3, 0, 5), cell._pos);
        Assert.Same(cell, GridTile.GetGridInfo(new Vector3Int(3, 5, 0)));
        Assert.Null(GridTile.GetGridInfo(new Vector3(-1, 0, 0)));
        Assert.Null(GridTile.GetGridInfo(new Vector3Int(0, 12, 0)));
        cell.IsEmpty = false;
        Assert.False(GridTile.MoveOutCellInfo(new Data_Cell[0]));
        Assert.True(GridTile.MoveOutCellInfo(new[] { cell }));
        Assert.True(cell.IsEmpty);
        UnityEngine.Object.Destroy(grid);
        Engine.Step();
        Assert.Null(GridTile.GetGridInfo(new Vector3(3, 0, 5)));
    }

    static T Zone<T>(eBlockType type, float x, float half) where T : DotLine_Block
    {
        var go = Off("Zone");
        go.transform.position = new Vector3(x, 100, 0);
        var zone = go.AddComponent<T>();
        zone._type = type;
        foreach (var (cx, cy) in new[] { (-1, 1), (1, 1), (1, -1), (-1, -1) })
        {
            var corner = new GameObject("Corner").transform;
            corner.SetParent(go.transform);
            corner.position = new Vector3(x + cx * half, 100 + cy * half, 0);
        }
        go.SetActive(true);
        return zone;
    }

    static Drag_Block Block()
    {
        var block = new GameObject("Block", typeof(RectTransform)).AddComponent<Drag_Block>();
        block._image = block.gameObject.AddComponent<Image>();
        block._image.color = new Color(1, 1, 1, 0);
        return block;
    }

    [Fact]
    public void ZonesTakeAPointInsideTheirEdgesAndBlocksTweenIntoPlaceOrShakeAndGo()
    {
        using var game = new TestGame(build: false);
        DotLine_Block.ClearBlocks();
        var square = Zone<DotLine_Block>(eBlockType.Square, 100, 40);
        var round = Zone<DotLine_Block_Half_Circle>(eBlockType.HalfCircle, 500, 100);
        Assert.True(square.CheckToZone(new Vector3(130, 70, 0)));
        Assert.False(square.CheckToZone(new Vector3(150, 100, 0)));
        Assert.False(square.CheckToZone(new Vector3(140, 100, 0)));
        Assert.True(round.CheckToZone(new Vector3(540, 140, 0)));
        Assert.False(round.CheckToZone(new Vector3(570, 100, 0)));
        Assert.False(DotLine_Block.CheckToZone(new Vector3(500, 100, 0), eBlockType.Square));

        int made = 0;
        Action count = () => made++;
        JEventHandler.RegisterEvent("ActiveMakeButton", count);
        square.transform.rotation = Quaternion.Euler(0, 0, 30);
        var block = Block();
        Assert.True(DotLine_Block.CheckToZone(new Vector3(110, 90, 0), eBlockType.Square));
        DotLine_Block.Equip(block);
        Assert.Equal(0, made);
        Host.Wait(0.5f);
        Near(square.transform.position, block.transform.position);
        Assert.True(block.transform.rotation == square.transform.rotation);
        Assert.True(block._image.color.a > 0.99f);
        Assert.True(DotLine_Block.CheckToZone(new Vector3(520, 100, 0), eBlockType.HalfCircle));
        DotLine_Block.Equip(Block());
        JEventHandler.UnregisterEvent("ActiveMakeButton", count);
        Assert.Equal(1, made);
        Assert.True(DotLine_Block.IsCompletion);
        Assert.False(DotLine_Block.CheckToZone(new Vector3(110, 90, 0), eBlockType.Square));

        var wrong = Block();
        wrong.Wrong();
        Host.Wait(0.5f);
        Assert.True(wrong._image.color.a > 0.99f);
        Host.Wait(0.9f);
        Assert.True(wrong != null && wrong._image.color.a < 0.1f);
        Assert.True(wrong.transform.rotation == Quaternion.identity);
        Host.Wait(0.2f);
        Assert.True(wrong == null);
    }

    [Fact]
    public void TheTimerShowsMinutesAndSecondsCountsDownAndTimesOutOnce()
    {
        using var game = new TestGame(build: false);
        var go = Off("Timer");
        var timer = go.AddComponent<UI_Timer>();
        var text = Off("Text_Time", go.transform).AddComponent<Text>();
        go.SetActive(true);
        Assert.Same(text, timer._text_time);
        timer.StartTimer(125.7f);
        Assert.Equal("02:05", text.text);
        timer.StartTimer(61.5f);
        Assert.Equal("01:01", text.text);
        int timeouts = 0;
        Action count = () => timeouts++;
        JEventHandler.RegisterEvent("QuizTimeOut", count);
        Host.Wait(1f);
        Assert.Equal("01:00", text.text);
        Host.Wait(60f);
        Assert.Equal(("00:00", 0), (text.text, timeouts));
        Host.Wait(1f);
        Assert.Equal(("00:00", 1, true), (text.text, timeouts, timer._is_stop));
        Host.Wait(1f);
        JEventHandler.UnregisterEvent("QuizTimeOut", count);
        Assert.Equal(1, timeouts);
        timer.StartTimer(5f);
        go.SetActive(false);
        go.SetActive(true);
        Assert.Equal(("00:00", true), (text.text, timer._is_stop));
    }
}

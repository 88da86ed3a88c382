using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Zensator;
using Zensator.DinoBlock;

/// <summary>Hears the CloseWindow event that the message box raises on its object.</summary>
public class BoxProbe : MonoBehaviour
{
    public List<eMessageBoxButton> Got = new List<eMessageBoxButton>();
    void CloseWindow(eMessageBoxButton button) => Got.Add(button);
}

public class FrameworkTests
{
    internal static T Done<T>(Task<T> task)
    {
        for (int i = 0; i < 600 && !task.IsCompleted; i++) Engine.Step();
        return task.Result;
    }

    internal static void Near(Vector3 want, Vector3 got, float tolerance = 1e-3f) =>
        Assert.True((want - got).magnitude < tolerance, $"{want} != {got}");

    internal static void Set(object o, string field, object value) =>
        o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);

    internal static GameObject Off(string name, Transform parent = null)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        go.transform.SetParent(parent, false);
        return go;
    }

    [Fact]
    public void TheMessageBoxTellsWhichButtonClosedItAndIsFoundUnderTheCanvasWhenUnset()
    {
        using var game = new TestGame();
        game.Run("click Btn_GameStart", "click Btn_Class3", "wait 3", "click Btn_Exit");
        var wm = JSingleton<JWindowManager>.Instance;
        var box = TestGame.Find<JWindow_MessageBox>("MessageBox");
        var probe = box.gameObject.AddComponent<BoxProbe>();
        game.Run("click Btn_No");
        Assert.False(box.gameObject.activeSelf);
        JWindow_MessageBox.OpenMessageBox();
        Assert.True(box.gameObject.activeSelf);
        wm.CloseMessageBox();
        box.OpenErrorMessage("Failed");
        Assert.True(box.gameObject.activeSelf);
        wm.CloseMessageBox(eMessageBoxButton.YES);
        Assert.Equal(new[] { eMessageBoxButton.NO, eMessageBoxButton.OK, eMessageBoxButton.YES }, probe.Got);

        wm.SetMessageBox(null);
        wm.ShowErrorMessage();
        Assert.Same(box, wm._messageBox);
        Assert.True(box.gameObject.activeSelf);
        Assert.True(box.RectTransform.anchoredPosition == Vector2.zero);
        Assert.Same(box.transform, wm.BaseCanvas.transform.GetChild(wm.BaseCanvas.transform.childCount - 1));
        Assert.Equal("DbScene_Lobby", JScene.Current.Name);
    }

    [Fact]
    public void WindowsUnderBaseCanvasOpenFullOrPlacedToggleAndCloseAndTheLoadingBarResets()
    {
        using var game = new TestGame();
        var wm = JSingleton<JWindowManager>.Instance;
        var canvas = wm.BaseCanvas.transform;
        Assert.Null(Done(wm.OpenWindowAsync<JWindow_Loading>()));
        Assert.Contains("Cant Found Window-JWindow_Loading", game.Log.ToString());
        var found = wm.FindWindowAsync<JWindow_Loading>();
        Engine.Step();
        Assert.False(found.IsCompleted);

        var go = Off("Loading", Off("Holder", canvas).transform);
        var rect = (RectTransform)go.transform;
        rect.anchoredPosition = new Vector2(300, 200);
        rect.sizeDelta = new Vector2(100, 50);
        rect.localScale = Vector3.one * 2;
        var window = go.AddComponent<JWindow_Loading>();
        window.LoadingSlider = new GameObject("Bar").AddComponent<Slider>();
        window.LoadingSlider.value = 0.5f;
        window.LoadingPercent = new GameObject("Percent").AddComponent<Text>();
        Assert.Same(window, Done(found));
        Assert.False(wm.IsOpend<JWindow_Loading>());

        wm.OpenWindow<JWindow_Loading>();
        Assert.True(wm.IsOpend<JWindow_Loading>());
        Assert.Same(canvas, rect.parent);
        Assert.Same(rect, canvas.GetChild(canvas.childCount - 1));
        Assert.True(rect.offsetMin == Vector2.zero && rect.offsetMax == Vector2.zero && rect.localScale == Vector3.one);
        Assert.Equal((0f, "0 %"), (window.LoadingSlider.value, window.LoadingPercent.text));
        window.SetProgress(0.456f);
        Assert.Equal((0.456f, "46 %"), (window.LoadingSlider.value, window.LoadingPercent.text));

        wm.ToggleWindow<JWindow_Loading>(0, 0);
        Assert.False(go.activeSelf);
        wm.ToggleWindow<JWindow_Loading>(50, 60);
        Assert.True(go.activeSelf && rect.anchoredPosition == new Vector2(50, 60));
        Assert.Equal("0 %", window.LoadingPercent.text);
        wm.CloseWindow<JWindow_Loading>(false);
        Assert.False(go.activeSelf);
        wm.OpenWindow<JWindow_Loading>(-10, 20);
        Assert.True(go.activeSelf && rect.anchoredPosition == new Vector2(-10, 20));
        wm.CloseWindow(window);
        Engine.Step();
        Assert.False(go.activeSelf);
        Assert.Same(window, wm.FindWindow<JWindow_Loading>());
    }

    [Fact]
    public void FadesRunTheNextStepWhileCoveredAndEndUncovered()
    {
        using var game = new TestGame();
        var wm = JSingleton<JWindowManager>.Instance;
        var fade = wm._fade_image;
        foreach (var run in new Action<float, Action>[] { wm.FadeOutIn, wm.FadeOutIn2 })
        {
            int calls = 0;
            run(0f, () => calls++);
            Assert.Equal(1, calls);
            Assert.False(fade.gameObject.activeSelf);
            bool covered = false;
            run(1f, () => covered = ++calls == 2 && wm.FadeImageCanvas.enabled && fade.gameObject.activeInHierarchy && fade.color.a > 0.98f);
            Host.Wait(0.9f);
            Assert.Equal(1, calls);
            Host.Wait(2f);
            Assert.True(covered);
            Assert.False(wm.FadeImageCanvas.enabled || fade.gameObject.activeSelf);
        }
    }

    [Fact]
    public void ButtonLocksTimeOutIntoTheErrorActionOrUnlockAndGroupsFollowTheSelection()
    {
        using var game = new TestGame(build: false);
        var events = new GameObject("EventSystem").AddComponent<EventSystem>();
        var window = new GameObject("Window", typeof(RectTransform)).AddComponent<JWindow_base>();
        var groups = new[] { "GroupA", "GroupB" }.Select(n => new GameObject(n, typeof(RectTransform)).transform).ToArray();
        foreach (var g in groups) g.SetParent(window.transform);
        var buttons = new[] { 0, 0, 1 }.Select(g =>
        {
            var b = new GameObject("Btn", typeof(RectTransform));
            b.transform.SetParent(groups[g]);
            return b.AddComponent<Button>();
        }).ToArray();
        string On() => string.Concat(buttons.Select(b => b.interactable ? "1" : "0"));

        int errors = 0;
        window.ButtonLock(1f, () => errors++);
        Host.Wait(0.9f);
        Assert.Equal(("000", 0), (On(), errors));
        Host.Wait(0.2f);
        Assert.Equal(("111", 1), (On(), errors));
        var id = window.ButtonLock(() => errors++);
        Assert.Equal("000", On());
        Assert.False(window.ButtonUnlock(id));
        Assert.True(window.ButtonUnlock(id));
        Host.Wait(11f);
        Assert.Equal(("111", 1), (On(), errors));

        window.DisableGroupButton();
        Assert.Equal("111", On());
        buttons[1].OnPointerClick(new PointerEventData(events));
        window.DisableGroupButton();
        Assert.Equal("001", On());
        window.EnableGroupButton();
        Assert.Equal("111", On());

        Assert.False(window.ToggleOpenClose());
        Assert.True(window.ToggleOpenClose());
        Assert.True(window.ToggleOpenClose(groups[1].gameObject));
        Assert.False(groups[1].gameObject.activeSelf);

        JWindow_base focused = null;
        JWindow_base.OnFocusWindow = w => focused = w;
        window.OnPointerDown(null);
        Assert.Same(window, focused);
        focused = null;
        window.UsingFocusWindow = false;
        window.OnPointerDown(null);
        JWindow_base.OnFocusWindow = null;
        Assert.Null(focused);
    }

    [Fact]
    public void ListItemsAreAddedAtTheListsOriginFoundByTypeAndRemoved()
    {
        using var game = new TestGame(build: false);
        var prefab = new GameObject("Item");
        prefab.AddComponent<JListItem_base>();
        prefab.transform.localScale = Vector3.one * 3;
        var list = new GameObject("List").transform;
        list.position = new Vector3(5, 5, 0);
        var first = JWindow_base.AddListItem<JListItem_base>(prefab, list);
        Assert.Same(list, first.transform.parent);
        Near(list.position, first.transform.position);
        Near(Vector3.one, first.transform.localScale);
        var kept = JWindow_base.AddListItem<JListItem_base>(prefab, list, false);
        Near(Vector3.zero, kept.transform.position);
        Near(Vector3.one * 3, kept.transform.localScale);
        new GameObject("Plain").transform.SetParent(list);
        Assert.Equal(new[] { first, kept }, JWindow_base.GetListItems<JListItem_base>(list));

        JWindow_base.RemoveListItem<JListItem_base>(list, i => i == first);
        Engine.Step();
        Assert.Equal(new[] { kept }, JWindow_base.GetListItems<JListItem_base>(list));
        Assert.Equal(2, list.childCount);
        JWindow_base.ClearListItem(list);
        Engine.Step();
        Assert.Equal(0, list.childCount);
    }

    [Fact]
    public void HudsComeFromPrefabsFollowTheirTargetsFadeByDistanceAndLeaveTheirCanvas()
    {
        using var game = new TestGame(build: false);
        var cam = new GameObject("Camera").AddComponent<Camera>();
        cam.tag = "MainCamera";
        cam.transform.rotation = Quaternion.Euler(10, 20, 5);
        var canvas = new GameObject("Canvas", typeof(RectTransform)).AddComponent<Canvas>();
        var huds = new GameObject("Huds").AddComponent<JHeadUpDisplayManager>();
        Set(huds, "_prefabPrefix", "HUD/");
        var overlay = huds.GetHudCanvas(eHudType.Overlay2D);
        var world = huds.GetHudCanvas(eHudType.World3D);
        Assert.Equal(new[] { overlay, world }, canvas.GetComponents<JHeadUpDisplayCanvas>());
        Assert.Same(overlay, huds.DefaultHudCanvas);
        Assert.Same(cam, world.Camera);

        var prefab = new GameObject("Label", typeof(RectTransform));
        Resources.Register("HUD/Label", prefab);
        Set(prefab.AddComponent<JHeadUpDisplay>(), "_offsetYPos", 1f);
        Resources.Register("HUD/Plain", new GameObject("Plain"));
        var target = new GameObject("Target").transform;
        Assert.Null(Done(huds.MakeHud(eHudType.Overlay2D, "None", target)));
        Assert.Null(Done(huds.MakeHud(eHudType.Overlay2D, "Plain", target)));
        var flat = Done(huds.MakeHud(eHudType.Overlay2D, "Label", target));
        var mirror = Done(huds.MakeHud(eHudType.World3D, "Label", target));
        var upright = Done(huds.MakeHud(eHudType.World3D, "Label", target));
        Set(mirror, "_billboardType", eHudBillboardType.Mirror);
        Set(upright, "_billboardType", eHudBillboardType.RotationY);
        Assert.Same(canvas.transform, flat.transform.parent);
        Assert.Equal(new[] { mirror, upright, null }, new[] { world.GetHud(0), world.GetHud(1), world.GetHud(2) });

        target.position = new Vector3(1, 0, 10);
        Engine.Step();
        Near(cam.WorldToScreenPoint(new Vector3(1, 1, 10)), flat.transform.position);
        Near(new Vector3(1, 1, 10), mirror.transform.position);
        Assert.True(mirror.transform.rotation == cam.transform.rotation);
        Assert.True(upright.transform.rotation == Quaternion.Euler(0, cam.transform.eulerAngles.y, 0));
        target.position = new Vector3(0, 0, -5);
        Engine.Step();
        Assert.Equal(-10000f, flat.transform.position.x);

        target.position = new Vector3(0, -1, 11);
        Engine.Step();
        Set(world, "_fadeDistance", 10f);
        Engine.Step();
        Assert.Equal(0.5f, mirror.GetComponent<CanvasGroup>().alpha, 3);
        Assert.True(mirror.gameObject.activeSelf);
        target.position = new Vector3(0, -1, 5);
        Engine.RunFrames(2);
        Assert.Equal(0f, upright.GetComponent<CanvasGroup>().alpha);
        Assert.False(upright.gameObject.activeSelf);

        Assert.True(world.RemoveHud(mirror));
        Assert.False(world.RemoveHud(null));
        Assert.Same(upright, world.GetHud(0));
        flat.Destroy();
        Assert.Null(overlay.GetHud(0));
        world.ClearHud();
        Assert.Null(world.GetHud(0));
        Engine.Step();
        Assert.True(mirror == null && upright == null && flat == null);
    }

    /// <summary>A miss is not kept, a find is kept even when the asset at the path changes; gives the kept one.</summary>
    static T CachesFindsOnly<T>(string path, Func<string, T> load) where T : UnityEngine.Object, new()
    {
        Assert.Null(load(path));
        var found = new T();
        Resources.Register(path, found);
        Assert.Same(found, load(path));
        Resources.Register(path, new T());
        Assert.Same(found, load(path));
        return found;
    }

    [Fact]
    public void ResourceLoadsKeepWhatTheyFindBuildPrefabPathsAndWaitOutALowMemoryUnload()
    {
        using var game = new TestGame(build: false);
        new GameObject("Resources").AddComponent<ResourceManager>();
        var sprite = CachesFindsOnly<Sprite>("s", ResourceManager.LoadSprite);
        var material = CachesFindsOnly<Material>("m", ResourceManager.LoadMaterial);
        CachesFindsOnly<Texture>("t", ResourceManager.LoadTexture);
        var prefab = CachesFindsOnly<GameObject>("g", ResourceManager.LoadGameObject);
        CachesFindsOnly<Sprite>("as", p => Done(ResourceManager.LoadAsyncSprite(p)));
        CachesFindsOnly<Material>("am", p => Done(ResourceManager.LoadAsyncMaterial(p)));
        CachesFindsOnly<Texture>("at", p => Done(ResourceManager.LoadAsyncTexture(p)));
        CachesFindsOnly<GameObject>("ag", p => Done(ResourceManager.LoadAsyncGameObject(p)));
        Assert.Null(ResourceManager.LoadPrefab_GUI("Popup_Result_Big"));
        Assert.Null(ResourceManager.LoadPrefab_GUI("Popup"));
        Assert.Contains("It's wrong prefab Name!!", game.Log.ToString());
        CachesFindsOnly<GameObject>("GUI/Prefabs/Popup/Popup_Result", p => ResourceManager.LoadPrefab_GUI("Popup_Result"));
        CachesFindsOnly<GameObject>("EffectPrefab/3. Unit/Dino/Dino_Walk", p => ResourceManager.LoadPrefab_Unit("Dino_Walk"));
        CachesFindsOnly<GameObject>("EffectPrefab/4. Enemy/Rex/Rex", p => ResourceManager.LoadPrefab_Enemy("Rex"));

        var parent = new GameObject("Parent").transform;
        var copy = ResourceManager.CreateGameObject("g", parent);
        Assert.NotSame(prefab, copy);
        Assert.Same(parent, copy.transform.parent);
        Assert.True(copy.activeInHierarchy);
        Assert.Null(ResourceManager.CreateGameObject("none", parent));

        Application.RaiseLowMemory();
        Assert.True(ResourceManager.IsCalledLowMemory);
        Assert.NotSame(material, ResourceManager.LoadMaterial("m"));
        var waiting = ResourceManager.LoadAsyncSprite("s");
        Engine.Step();
        Assert.False(waiting.IsCompleted);
        Assert.NotSame(sprite, Done(waiting));
        Assert.False(ResourceManager.IsCalledLowMemory);
    }

    [Fact]
    public void CsvTablesLoadOnceAProcessAndTheParserReadsOverwritesAndRejectsShortRows()
    {
        using var game = new TestGame(build: false);
        DataInfoManager.Initialize();
        var data = DataInfoManager.Instance;
        Assert.Equal(600, data._quiz_dic.Count);
        var quiz = data._quiz_dic[31001];
        Assert.Equal("<color=#ff0000ff>88 + 2</color> = ?", quiz._quiz_content);
        Assert.Equal(("90", "Add the ones first.", false), (quiz._quiz_examples[quiz._answer_index], quiz._hint, quiz.IsQuizImage));
        var table = data._furniture_dic["1002"];
        Assert.Equal(("Table", 1, 2, 0, 1, 3), (table._name, table.block0_count, table.block1_count, table.block2_count, table.block3_count, table.max_count));
        var second = new GameObject("Data").AddComponent<DataInfoManager>();
        DataInfoManager.Initialize();
        Assert.Same(data, DataInfoManager.Instance);
        Assert.Equal((600, 0), (data._quiz_dic.Count, second._quiz_dic.Count));
        Assert.Equal(600, new GameObject("Quiz").AddComponent<QuizManager>()._quiz_dic.Count);
        var rootObject = Off("Root");
        var root = rootObject.AddComponent<DbRoot>();
        root.LoadDatas();
        root.LoadDatas();
        Assert.Equal(600, root._quiz_dic.Count);

        Resources.Register("t/Q", new TextAsset("id\n32005,{a} b,true,1,2,3,4,2,h,e,\n\n"));
        Resources.Register("t/Short", new TextAsset("id\n1001,Chair,1\n"));
        var dic = new Dictionary<int, DataInfo_Quiz> { [7] = null };
        CsvParser.Load<int, DataInfo_Quiz>(dic, "Q", "t/", true);
        Assert.Equal(new[] { 32005 }, dic.Keys);
        Assert.Equal(("Q_3_2_5", 1), (dic[32005]._content_image_path, dic[32005]._answer_index));
        Assert.Throws<ArgumentException>(() => CsvParser.Load<int, DataInfo_Quiz>(dic, "Q", "t/"));
        CsvParser.Load<int, DataInfo_Quiz>(dic, "Q", "t/", false, true);
        Assert.Single(dic);
        Assert.Throws<IndexOutOfRangeException>(() => CsvParser.Load<string, DataInfo_Furniture>(new Dictionary<string, DataInfo_Furniture>(), "Short", "t/"));
        CsvParser.Load<int, DataInfo_Quiz>(dic, "None", "t/");
        Assert.Contains("CsvParser: no data t/None", game.Log.ToString());

        IDictionary<int, DataInfo_Quiz> rows = dic;
        DataInfoManager.AddCSV(ref rows, 32005, quiz);
        DataInfoManager.AddCSV(ref rows, 1, quiz);
        Assert.Same(quiz, rows[32005]);
        Assert.True(DataInfoManager.RemoveCSV(ref rows, 1));
        Assert.False(DataInfoManager.RemoveCSV(ref rows, 1));
        Assert.Single(rows);
    }
}

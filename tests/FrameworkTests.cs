/*
 * Holds shared helpers plus tests for the UI framework: the window manager and message box, fades,
 * window buttons and list items, head-up displays, resource loading with its cache and low-memory
 * path, and CSV tables. Done steps the engine until a task finishes, so async calls can be checked
 * synchronously. Near compares vectors within a tolerance. Set writes a non-public instance field
 * by reflection. Off makes an inactive RectTransform object so components can be set up before
 * they wake. FrameworkComponentTests imports these helpers statically.
 */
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

/// <summary>Hears the message box's CloseWindow event.</summary>
public class BoxProbe : MonoBehaviour
{
    /// <summary>
    /// Buttons are recorded in the order they arrive; the window manager test expects NO, then OK.
    /// </summary>
    public List<eMessageBoxButton> Got = new List<eMessageBoxButton>();
    /// <summary>
    /// Nothing here calls this method; it is reached by its name CloseWindow when the box sends
    /// that event, so the name must stay as it is.
    /// </summary>
    void CloseWindow(eMessageBoxButton button) => Got.Add(button);
}

public class FrameworkTests
{
    internal static T Done<T>(Task<T> task)
    {
        // The 600-step cap makes a task that never finishes fail the assertion instead of hanging
        // the run.
        for (int i = 0; i < 600 && !task.IsCompleted; i++) Engine.Step();
        Assert.True(task.IsCompleted);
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
        // Passing false keeps local position, rotation and scale; a null parent puts the object at
        // the root.
        go.transform.SetParent(parent, false);
        return go;
    }

    [Fact]
    public void WindowManagerFindsOpensTogglesClosesShowsTheBoxAndFades()
    {
        using var game = new TestGame();
        var wm = JSingleton<JWindowManager>.Instance;
        var canvas = wm.BaseCanvas.transform;
        var box = wm._messageBox;
        var probe = box.gameObject.AddComponent<BoxProbe>();
        // Clicking No closes the box, OpenErrorMessage reopens it, and CloseMessageBox reports OK.
        JWindow_MessageBox.OpenMessageBox();
        game.Run("click Btn_No");
        Assert.False(box.gameObject.activeSelf);
        box.OpenErrorMessage("Failed");
        Assert.True(box.gameObject.activeSelf);
        wm.CloseMessageBox();
        Assert.Equal(new[] { eMessageBoxButton.NO, eMessageBoxButton.OK }, probe.Got);
        // Top is added as the last child. SetMessageBox(null) followed by ShowErrorMessage is
        // expected to keep the same box, center it, and move it back in front of Top.
        new GameObject("Top").transform.SetParent(canvas);
        wm.SetMessageBox(null);
        wm.ShowErrorMessage();
        Assert.True(wm._messageBox == box && box.gameObject.activeSelf && box.RectTransform.anchoredPosition == Vector2.zero);
        Assert.Same(box.transform, canvas.GetChild(canvas.childCount - 1));

        // No window exists yet, so opening yields null and logs the miss. FindWindowAsync stays
        // pending across frames until a matching window appears under the canvas, even nested in a
        // holder.
        Assert.Null(Done(wm.OpenWindowAsync<JWindow_Loading>()));
        Assert.Contains("Cant Found Window-JWindow_Loading", game.Log.ToString());
        var found = wm.FindWindowAsync<JWindow_Loading>();
        Engine.Step();
        Assert.False(found.IsCompleted);
        var go = Off("Loading", Off("Holder", canvas).transform);
        var rect = (RectTransform)go.transform;
        rect.sizeDelta = new Vector2(100, 50);
        rect.localScale = Vector3.one * 2;
        var window = go.AddComponent<JWindow_Loading>();
        (window.LoadingSlider = new GameObject("Bar").AddComponent<Slider>()).value = 0.5f;
        window.LoadingPercent = new GameObject("Percent").AddComponent<Text>();
        Assert.Same(window, Done(found));
        Assert.False(wm.IsOpened<JWindow_Loading>());
        // Opening is expected to move the window to the canvas's last child, stretch it to fill,
        // reset its scale to one, and reset the progress to 0 and "0 %". SetProgress(0.456) then
        // shows "46 %".
        wm.OpenWindow<JWindow_Loading>();
        Assert.True(wm.IsOpened<JWindow_Loading>());
        Assert.Same(rect, canvas.GetChild(canvas.childCount - 1));
        Assert.True(rect.offsetMin == Vector2.zero && rect.offsetMax == Vector2.zero && rect.localScale == Vector3.one);
        Assert.Equal((0f, "0 %"), (window.LoadingSlider.value, window.LoadingPercent.text));
        window.SetProgress(0.456f);
        Assert.Equal((0.456f, "46 %"), (window.LoadingSlider.value, window.LoadingPercent.text));
        // Toggling an open window hides it; toggling a hidden one shows it at the given position.
        wm.ToggleWindow<JWindow_Loading>(0, 0);
        Assert.False(go.activeSelf);
        wm.ToggleWindow<JWindow_Loading>(50, 60);
        Assert.True(go.activeSelf && rect.anchoredPosition == new Vector2(50, 60));
        wm.CloseWindow<JWindow_Loading>(false);
        Assert.False(go.activeSelf);
        wm.OpenWindow<JWindow_Loading>(-10, 20);
        Assert.True(go.activeSelf && rect.anchoredPosition == new Vector2(-10, 20));
        // Closing by instance or with false only hides the window, which stays findable.
        // CloseWindow<T>() with no argument removes it after a step.
        wm.CloseWindow(window);
        Engine.Step();
        Assert.True(!go.activeSelf && window == wm.FindWindow<JWindow_Loading>());
        wm.CloseWindow<JWindow_Loading>();
        Engine.Step();
        Assert.Null(wm.FindWindow<JWindow_Loading>());

        var fade = wm._fade_image;
        // Both fades run the action at once for a duration of 0. For a duration of 1, the action
        // waits past 0.9 s and runs while the overlay is enabled and nearly opaque; by 2.9 s the
        // overlay is off.
        foreach (var run in new Action<float, Action>[] { wm.FadeOutIn, wm.FadeOutIn2 })
        {
            int calls = 0;
            run(0f, () => calls++);
            Assert.Equal(1, calls);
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
    public void WindowButtonsLockByTimeOrGroupAndListItems()
    {
        using var game = new TestGame(build: false);
        var window = new GameObject("Window", typeof(RectTransform)).AddComponent<JWindow_base>();
        var groups = new[] { Off("A", window.transform), Off("B", window.transform) };
        var buttons = Enumerable.Range(0, 3).Select(_ => new GameObject("Btn", typeof(RectTransform), typeof(Button))).ToArray();
        // i / 2 puts buttons 0 and 1 in group A and button 2 in group B.
        for (int i = 0; i < 3; i++) buttons[i].transform.SetParent(groups[i / 2].transform);
        foreach (var g in groups) g.SetActive(true);
        string On() => string.Concat(buttons.Select(b => b.GetComponent<Button>().interactable ? "1" : "0"));

        int errors = 0;
        // A timed lock turns every button off for one second, then back on, and calls its callback
        // once.
        window.ButtonLock(1f, () => errors++);
        Host.Wait(0.9f);
        Assert.Equal(("000", 0), (On(), errors));
        Host.Wait(0.2f);
        Assert.Equal(("111", 1), (On(), errors));
        var id = window.ButtonLock(() => errors++);
        Assert.Equal("000", On());
        // The test expects false from the first unlock of the id and true from the second. The
        // 11-second wait shows the buttons back on and no further callback.
        Assert.True(!window.ButtonUnlock(id) && window.ButtonUnlock(id));
        Host.Wait(11f);
        Assert.Equal(("111", 1), (On(), errors));

        var events = new GameObject("EventSystem").AddComponent<EventSystem>();
        // With no button clicked, DisableGroupButton changes nothing. After a click on button 1,
        // it turns off the whole of group A and leaves group B on, giving "001".
        window.DisableGroupButton();
        Assert.Equal("111", On());
        buttons[1].GetComponent<Button>().OnPointerClick(new PointerEventData(events));
        window.DisableGroupButton();
        Assert.Equal("001", On());
        window.EnableGroupButton();
        Assert.Equal("111", On());

        // The calls are expected to return false, then true; with groups[1] it returns true while
        // that group ends up hidden.
        Assert.True(!window.ToggleOpenClose() && window.ToggleOpenClose() && window.ToggleOpenClose(groups[1]) && !groups[1].activeSelf);
        JWindow_base focused = null;
        // OnFocusWindow is static, so it is set to null again before the assertion.
        JWindow_base.OnFocusWindow = w => focused = w;
        window.OnPointerDown(null);
        Assert.Same(window, focused);
        focused = null;
        window.UsingFocusWindow = false;
        window.OnPointerDown(null);
        JWindow_base.OnFocusWindow = null;
        Assert.Null(focused);

        var prefab = new GameObject("Item");
        prefab.AddComponent<JListItem_base>();
        prefab.transform.localScale = Vector3.one * 3;
        var list = new GameObject("List").transform;
        list.position = new Vector3(5, 5, 0);
        // By default the copy is placed at the list's position with its scale reset from 3 to 1;
        // with false it keeps the world origin. GetListItems skips children without the component,
        // such as Plain.
        var first = JWindow_base.AddListItem<JListItem_base>(prefab, list);
        Assert.Same(list, first.transform.parent);
        Near(list.position, first.transform.position);
        Near(Vector3.one, first.transform.localScale);
        var kept = JWindow_base.AddListItem<JListItem_base>(prefab, list, false);
        Near(Vector3.zero, kept.transform.position);
        new GameObject("Plain").transform.SetParent(list);
        Assert.Equal(new[] { first, kept }, JWindow_base.GetListItems<JListItem_base>(list));

        // Removal and clearing take effect after a step: the first step leaves kept and Plain, and
        // ClearListItem then takes every child, Plain included.
        JWindow_base.RemoveListItem<JListItem_base>(list, i => i == first);
        Engine.Step();
        Assert.Equal((kept, 2), (JWindow_base.GetListItems<JListItem_base>(list).Single(), list.childCount));
        JWindow_base.ClearListItem(list);
        Engine.Step();
        Assert.Equal(0, list.childCount);
    }

    [Fact]
    public void HudsFollowTheirTargetsAndFadeByDistance()
    {
        using var game = new TestGame(build: false);
        var cam = new GameObject("Camera").AddComponent<Camera>();
        cam.tag = "MainCamera";
        // The tilted camera lets the two billboard modes give different rotations.
        cam.transform.rotation = Quaternion.Euler(10, 20, 5);
        var canvas = new GameObject("Canvas", typeof(RectTransform)).AddComponent<Canvas>();
        var huds = new GameObject("Huds").AddComponent<JHeadUpDisplayManager>();
        Set(huds, "_prefabPrefix", "HUD/");
        // Both canvases are expected on the existing Canvas object, in the order they were asked
        // for.
        var (overlay, world) = (huds.GetHudCanvas(eHudType.Overlay2D), huds.GetHudCanvas(eHudType.World3D));
        Assert.Equal(new[] { overlay, world }, canvas.GetComponents<JHeadUpDisplayCanvas>());

        var prefab = new GameObject("Label");
        Resources.Register("HUD/Label", prefab);
        Set(prefab.AddComponent<JHeadUpDisplay>(), "_offsetYPos", 1f);
        Resources.Register("HUD/Plain", new GameObject("Plain"));
        var target = new GameObject("Target").transform;
        JHeadUpDisplay Make(eHudType type, string name) => Done(huds.MakeHud(type, name, target));
        // "None" has no registered asset and "Plain" has no JHeadUpDisplay, so both yield null.
        // World huds are indexed in creation order, and a missing index gives null.
        Assert.Null(Make(eHudType.Overlay2D, "None"));
        Assert.Null(Make(eHudType.Overlay2D, "Plain"));
        var flat = Make(eHudType.Overlay2D, "Label");
        var mirror = Make(eHudType.World3D, "Label");
        var upright = Make(eHudType.World3D, "Label");
        Set(mirror, "_billboardType", eHudBillboardType.Mirror);
        Set(upright, "_billboardType", eHudBillboardType.RotationY);
        Assert.Same(canvas.transform, flat.transform.parent);
        Assert.Equal(new[] { mirror, upright, null }, new[] { world.GetHud(0), world.GetHud(1), world.GetHud(2) });

        target.position = new Vector3(1, 0, 10);
        Engine.Step();
        // With an offset of 1 up, the overlay hud sits at the screen point of the target plus 1 in
        // y, and the world hud at that world point. Mirror copies the camera rotation, while
        // RotationY keeps only its yaw.
        Near(cam.WorldToScreenPoint(new Vector3(1, 1, 10)), flat.transform.position);
        Near(new Vector3(1, 1, 10), mirror.transform.position);
        Assert.True(mirror.transform.rotation == cam.transform.rotation && upright.transform.rotation == Quaternion.Euler(0, cam.transform.eulerAngles.y, 0));
        target.position = new Vector3(0, 0, -5);
        Engine.Step();
        // With the target behind the camera, the overlay hud is expected at x -10000.
        Assert.Equal(-10000f, flat.transform.position.x);

        target.position = new Vector3(0, -1, 11);
        Engine.Step();
        Set(world, "_fadeDistance", 10f);
        Set(overlay, "_fadeDistance", 10f);
        Engine.Step();
        // A fade distance of 10 with the hud point 11 away is expected to give alpha 0.5. At 5
        // away, alpha is 0 and the hud is hidden after two frames, and it shows again when moved
        // back.
        Assert.Equal((0.5f, true), (mirror.GetComponent<CanvasGroup>().alpha, mirror.gameObject.activeSelf));
        Assert.Equal(0.5f, flat.GetComponent<CanvasGroup>().alpha);
        target.position = new Vector3(0, -1, 5);
        Engine.RunFrames(2);
        Assert.Equal((0f, false), (upright.GetComponent<CanvasGroup>().alpha, upright.gameObject.activeSelf));
        target.position = new Vector3(0, -1, 11);
        Engine.Step();
        Assert.True(upright.gameObject.activeSelf && flat.gameObject.activeSelf);

        // Removing mirror shifts upright to index 0, and removing null returns false. Destroy and
        // ClearHud empty the lists at once, while the objects are gone only after a step.
        Assert.True(world.RemoveHud(mirror) && !world.RemoveHud(null) && world.GetHud(0) == upright);
        flat.Destroy();
        world.ClearHud();
        Assert.True(overlay.GetHud(0) == null && world.GetHud(0) == null);
        Engine.Step();
        Assert.True(mirror == null && upright == null && flat == null);
    }

    /// <summary>A miss is not kept; a find is, though the asset changes. Gives the kept one.</summary>
    static T KeepsFinds<T>(string path, Func<string, T> load) where T : UnityEngine.Object, new()
    {
        Assert.Null(load(path));
        var found = new T();
        Resources.Register(path, found);
        // A second registration at the same path checks that the first found object is still the
        // one returned.
        Assert.Same(found, load(path));
        Resources.Register(path, new T());
        Assert.Same(found, load(path));
        return found;
    }

    [Fact]
    public void LoadsKeepFindsAndWaitOutALowMemoryUnload()
    {
        using var game = new TestGame(build: false);
        new GameObject("Resources").AddComponent<ResourceManager>();
        var sprite = KeepsFinds<Sprite>("s", ResourceManager.LoadSprite);
        var material = KeepsFinds<Material>("m", ResourceManager.LoadMaterial);
        KeepsFinds<Texture>("t", ResourceManager.LoadTexture);
        var prefab = KeepsFinds<GameObject>("g", ResourceManager.LoadGameObject);
        KeepsFinds<Sprite>("as", p => Done(ResourceManager.LoadAsyncSprite(p)));
        KeepsFinds<Material>("am", p => Done(ResourceManager.LoadAsyncMaterial(p)));
        KeepsFinds<Texture>("at", p => Done(ResourceManager.LoadAsyncTexture(p)));
        KeepsFinds<GameObject>("ag", p => Done(ResourceManager.LoadAsyncGameObject(p)));
        // GUI prefabs are expected under "GUI/Prefabs/Popup/", units under "EffectPrefab/3.
        // Unit/Dino/" and enemies under "EffectPrefab/4. Enemy/Rex/". An unregistered name yields
        // null.
        var popup = KeepsFinds<GameObject>("GUI/Prefabs/Popup/Popup_Result", p => ResourceManager.LoadPrefab_GUI("Popup_Result"));
        Assert.Null(ResourceManager.LoadPrefab_GUI("Popup_Result_Big"));
        Assert.Same(popup, ResourceManager.LoadPrefab_GUI("Popup_Result"));
        KeepsFinds<GameObject>("EffectPrefab/3. Unit/Dino/Dino_Walk", p => ResourceManager.LoadPrefab_Unit("Dino_Walk"));
        KeepsFinds<GameObject>("EffectPrefab/4. Enemy/Rex/Rex", p => ResourceManager.LoadPrefab_Enemy("Rex"));
        var parent = new GameObject("Parent").transform;
        // The copy is expected to be a new, active object under the given parent; a missing path
        // gives null.
        var copy = ResourceManager.CreateGameObject("g", parent);
        Assert.True(copy != prefab && copy.transform.parent == parent && copy.activeInHierarchy);
        Assert.Null(ResourceManager.CreateGameObject("none", parent));

        // Low memory sets the flag and drops the cache, so "m" now yields the later registration.
        // An async load then waits at least a frame, returns a fresh sprite and clears the flag.
        Application.RaiseLowMemory();
        Assert.True(ResourceManager.IsCalledLowMemory && material != ResourceManager.LoadMaterial("m"));
        var waiting = ResourceManager.LoadAsyncSprite("s");
        Engine.Step();
        Assert.False(waiting.IsCompleted);
        Assert.NotSame(sprite, Done(waiting));
        Assert.False(ResourceManager.IsCalledLowMemory);
    }

    [Fact]
    public void CsvTablesLoadOnceAndTheParserRules()
    {
        using var game = new TestGame(build: false);
        // Initialize is expected to load only once: a second manager and a second call leave
        // Instance and its 600 quizzes as they were, and the new manager's table stays empty.
        DataInfoManager.Initialize();
        var data = DataInfoManager.Instance;
        Assert.True(data != null);
        var quiz = data._quiz_dic[31001];
        // Quiz 31001 is read through its answer index into the examples list.
        Assert.Equal(("<color=#ff0000ff>88 + 2</color> = ?", "90"), (quiz._quiz_content, quiz._quiz_examples[quiz._answer_index]));
        var table = data._furniture_dic["1002"];
        Assert.Equal(("Table", 2, 3), (table._name, table.block1_count, table.max_count));
        var second = new GameObject("Data").AddComponent<DataInfoManager>();
        DataInfoManager.Initialize();
        Assert.Equal((data, 600, 0), (DataInfoManager.Instance, data._quiz_dic.Count, second._quiz_dic.Count));
        Assert.Equal(600, new GameObject("Quiz").AddComponent<QuizManager>()._quiz_dic.Count);
        var root = Off("Root").AddComponent<DbRoot>();
        // LoadDatas is called twice to show the table is not filled twice.
        root.LoadDatas();
        root.LoadDatas();
        Assert.Equal(600, root._quiz_dic.Count);

        // The header and blank trailing lines are skipped. From the row with id 32005, the
        // expected image path is "Q_3_2_5" and the answer index is 1.
        Resources.Register("t/Q", new TextAsset("id\n32005,{a} b,true,1,2,3,4,2,h,e,\n\n"));
        Resources.Register("t/Short", new TextAsset("id\n1001,Chair,1\n"));
        var dic = new Dictionary<int, DataInfo_Quiz> { [7] = null };
        // With the fourth argument true, the old key 7 is gone and only the one row remains.
        // Loading again without it throws ArgumentException, and with the fifth argument true it
        // does not.
        CsvParser.Load<int, DataInfo_Quiz>(dic, "Q", "t/", true);
        Assert.Equal(("Q_3_2_5", 1, 1), (dic[32005]._content_image_path, dic[32005]._answer_index, dic.Count));
        Assert.Throws<ArgumentException>(() => CsvParser.Load<int, DataInfo_Quiz>(dic, "Q", "t/"));
        CsvParser.Load<int, DataInfo_Quiz>(dic, "Q", "t/", false, true);
        // A furniture row with too few columns throws IndexOutOfRangeException.
        Assert.Throws<IndexOutOfRangeException>(() => CsvParser.Load<string, DataInfo_Furniture>(new Dictionary<string, DataInfo_Furniture>(), "Short", "t/"));

        IDictionary<int, DataInfo_Quiz> rows = dic;
        // AddCSV overwrites the existing key 32005 and adds key 1. RemoveCSV returns true once and
        // then false, leaving one row.
        DataInfoManager.AddCSV(ref rows, 32005, quiz);
        DataInfoManager.AddCSV(ref rows, 1, quiz);
        Assert.True(rows[32005] == quiz && DataInfoManager.RemoveCSV(ref rows, 1) && !DataInfoManager.RemoveCSV(ref rows, 1) && rows.Count == 1);
    }
}

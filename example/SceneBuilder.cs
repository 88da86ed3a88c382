// The host's part of the scene file: builds the objects, prefabs and assets that the game's scripts bind, with the
// field values a scene would hold. Screen-space UI lies at the world origin, so UI positions are screen pixels.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zensator;
using Zensator.DinoBlock;

/// <summary>
/// Only Build is public entry; each helper creates objects under the parent it is given, and
/// Resources.Register makes each asset available to later Resources.Load calls by the same path.
/// </summary>
public static class SceneBuilder
{
    /// <summary>
    /// Each name becomes an AudioClip in JSoundManager.Effects; effects are played by these names,
    /// as with PlayEffect2("Click") in the quiz scene.
    /// </summary>
    public static readonly string[] Sounds = { "Click", "StartButton", "O", "X", "YouWin", "BlockO", "BlockX" };
    /// <summary>
    /// The ids key the furniture table rows, the registered sprite and prefab paths and the
    /// selection list item names. FurnitureCells is matched to them by index, so 1002 covers 2
    /// cells.
    /// </summary>
    public static readonly string[] FurnitureIds = { "1001", "1002", "1003", "1004" };
    /// <summary>How many floor cells each placed piece covers.</summary>
    public static readonly int[] FurnitureCells = { 1, 2, 3, 1 };

    /// <summary>Builds the whole scene inactive, then activates it, so every Awake sees its fields set.</summary>
    public static GameObject Build()
    {
        // Assets come first because the lobby loads the list item prefabs and the quiz loads the
        // star sprites by path while being built.
        RegisterAssets();
        var root = new GameObject("Scene");
        // With the root inactive, components added below don't wake while their fields are still
        // unset; SetActive(true) at the end wakes them together.
        root.SetActive(false);

        Add<EventSystem>(Node3D("EventSystem", root.transform));
        var managers = Node3D("Managers", root.transform);
        var dbRoot = Add<DbRoot>(managers);
        Add<ResourceManager>(managers);
        Add<DataInfoManager>(managers);
        Add<StarDataManager>(managers);
        var sound = Add<JSoundManager>(managers);
        // Clips are made by name only, one per entry in Sounds.
        sound.Effects = Sounds.Select(n => new AudioClip { name = n }).ToArray();

        // The camera looks 50 degrees down. Its x of 5.5 is the middle of the floor, which spans
        // -0.5 to 11.5.
        var cam = Node3D("Main Camera", root.transform, new Vector3(5.5f, 9.96f, -2.86f));
        cam.tag = "MainCamera";
        cam.transform.rotation = Quaternion.Euler(50f, 0f, 0f);
        Add<Camera>(cam);
        // The House camera starts inactive and becomes the second camera controller below.
        var houseCam = Node3D("House Camera", root.transform, new Vector3(5.5f, 6f, -1f));
        Add<Camera>(houseCam);
        houseCam.SetActive(false);

        var canvas = Canvas("Canvas", root.transform);
        var postCanvas = Canvas("PostCanvas", root.transform);
        var fadeCanvas = Canvas("FadeCanvas", root.transform);
        // The fade canvas starts disabled, and its full-screen image starts inactive and fully
        // transparent white; JWindowManager receives both.
        fadeCanvas.enabled = false;
        // The image is 1920 x 1080, centred at (960, 540), so it covers the whole screen.
        var fade = Img("FadeImage", fadeCanvas.transform, 960, 540, 1920, 1080);
        fade.color = new Color(1, 1, 1, 0);
        fade.gameObject.SetActive(false);

        var house = Node3D("House", root.transform);
        // The whole house, with its grid, floor, character, particle and drag root, starts
        // inactive.
        house.SetActive(false);
        var grid = Node3D("Grid", house.transform, new Vector3(-0.5f, 0f, -0.5f));
        Add<Grid>(grid);
        Add<GridTile>(grid);
        // Node3D sets world positions, so the floor box lies at world (5.5, -0.05, 5.5). At 12 x
        // 0.1 x 12 it spans -0.5 to 11.5 on x and z, with its top at y 0, where the character
        // stands.
        var floor = Node3D("Floor", grid.transform, new Vector3(5.5f, -0.05f, 5.5f));
        // On the Grid layer, casts limited to that layer can hit the floor.
        floor.layer = LayerMask.NameToLayer("Grid");
        Add<BoxCollider>(floor).size = new Vector3(12f, 0.1f, 12f);
        // The Character gets an Animator on its own object, assigned to its animator field.
        var character = Add<Character>(Node3D("Character", house.transform, new Vector3(5f, 0f, 2f)));
        character.animator = Add<Animator>(character.gameObject);
        var particle = Add<ParticleSystem>(Node3D("ClickWayParticle", house.transform));
        Add<FurnitureArrangementDragRoot>(Node3D("DragRoot", house.transform));

        var sceneManager = Add<JSceneManager>(managers);
        sceneManager._cam = cam.GetComponent<Camera>();
        // Each Build method returns its inactive scene root, and the scene manager holds it in the
        // field of the same scene.
        sceneManager.Scene_Enterance = BuildEnterance(canvas.transform);
        sceneManager.Scene_Lobby = BuildLobby(canvas.transform, postCanvas.transform, character, particle);
        sceneManager.Scene_Quiz = BuildQuiz(canvas.transform);

        // This ranking window sits on the post canvas. It is apart from the lobby's own
        // Window_Ranking and is handed to DbRoot's window settings.
        var ranking = Node("DbWindow_Ranking", postCanvas.transform, 960, 540);
        Add<DbWindow_Ranking>(ranking).ExitButton = Btn("Btn_RankExit", ranking.transform, 1700, 900);
        Txt("Text_RankTitle", ranking.transform, 960, 900, "Ranking");

        var windowManager = Add<JWindowManager>(managers);
        windowManager._fade_image = fade;
        windowManager.BaseCanvas = canvas;
        windowManager.PostCanvas = postCanvas;
        windowManager.FadeImageCanvas = fadeCanvas;
        var box = Node("MessageBox", canvas.transform, 960, 540);
        // The message box lives on the base canvas; its text, yes and no fields are filled in
        // right after.
        var messageBox = windowManager._messageBox = Add<JWindow_MessageBox>(box);
        messageBox._message = Txt("Text_Message", box.transform, 960, 600, "Go back to the entrance?");
        messageBox._button_yes = Btn("Btn_Yes", box.transform, 860, 480);
        messageBox._button_no = Btn("Btn_No", box.transform, 1060, 480);

        // This name matches the object BuildEnterance creates.
        dbRoot.GameSetting.StartScene = "DbScene_Enterance";
        dbRoot.Manager.SceneManager = sceneManager;
        dbRoot.Manager.SoundManager = sound;
        dbRoot.Manager.House = Add<DbHouse>(house);
        dbRoot.Manager.DDCanvas = Add<DDCanvas>(canvas.gameObject);
        // Order matters: eCameraControllerType values index this array, so Normal is 0 and House
        // is 1. The House controller fits a DbCameraController_QuarterView array, so it is of that
        // type.
        var controllers = new DbCameraController_QuarterView[] { Add<DbCameraController_QuarterView>(cam), Add<DbCameraController_House>(houseCam) };
        // Each controller gets its own new NSetting.
        foreach (var c in controllers) c.Setting = new DbCameraController_QuarterView.NSetting();
        dbRoot.Manager.CameraControllers = controllers;
        dbRoot.WindowSetting.Ranking = ranking;

        root.SetActive(true);
        return root;
    }

    static JScene BuildEnterance(Transform parent)
    {
        var go = Node("DbScene_Enterance", parent, 960, 540);
        go.SetActive(false);
        var scene = Add<DbScene_Enterance>(go);
        Txt("Text_Title", go.transform, 960, 800, "Block Quiz");
        scene.GameStart = Btn("Btn_GameStart", go.transform, 960, 500, "Start");
        scene.GameExit = Btn("Btn_GameExit", go.transform, 960, 400, "Exit");
        scene.SelectClass = Node("SelectClass", go.transform, 960, 300);
        // Range(3, 4) yields grades 3 to 6: four buttons, 400 px apart, at x 360, 760, 1160 and
        // 1560.
        scene.ClassButtons = Enumerable.Range(3, 4).Select(g => Btn($"Btn_Class{g}", scene.SelectClass.transform, 360 + (g - 3) * 400, 250, $"Grade {g}")).ToArray();
        return scene;
    }

    static JScene BuildLobby(Transform parent, Transform postCanvas, Character character, ParticleSystem particle)
    {
        var go = Node("DbScene_Lobby", parent, 960, 540);
        go.SetActive(false);
        var lobby = Add<DbScene_Lobby>(go);
        lobby._character = character;
        lobby._click_way_particle = particle;
        lobby._baseUIRoot = Node("BaseUI", go.transform, 960, 540);
        var names = new[] { "Btn_FurnitureMakingSelection", "Btn_FurnitureArrangement", "Btn_PictureGallery", "Btn_Ranking", "Btn_Quiz", "Btn_Exit" };
        // The sixth button, Btn_Exit, sits at x 1800. The other five step 200 px from x 150: 150,
        // 350, 550, 750 and 950.
        var buttons = names.Select((n, i) => Btn(n, lobby._baseUIRoot.transform, i == 5 ? 1800 : 150 + i * 200, 1020)).ToArray();
        // Only the first four buttons get a selection bar. Each bar is 180 x 10 and lies 40 px
        // below its button's centre, so _Image_Selects indexes match those buttons.
        lobby._Image_Selects = Enumerable.Range(0, 4).Select(i => Img($"Img_Select{i}", buttons[i].transform, 150 + i * 200, 980, 180, 10).gameObject).ToArray();

        var global = Node("GlobalButtonRoot", go.transform, 960, 540);
        var globalButton = Add<GlobalButton>(Node("GlobalButton", global.transform, 960, 540));
        globalButton._button_Rot = Btn("Btn_Rotate", globalButton.transform, 900, 620, "Rotate");
        globalButton._button_RollBack = Btn("Btn_RollBack", globalButton.transform, 1020, 620, "Back");

        // Furniture making selection: the items, their costs, the selected name, a warning and the make button.
        var selection = Window<DbWindow_FurnitureMakingSelection>("Window_MakingSelection", go.transform);
        lobby._window_MakingSelection = selection;
        var list = Node("FurnitureList", selection.transform, 960, 150);
        for (int i = 0; i < FurnitureIds.Length; i++)
        {
            // Each item is an image named Furniture_ plus its id, with a Button and a
            // DbListItem_Furniture. Its icon doesn't catch raycasts, so clicks reach the item
            // itself.
            var item = Img($"Furniture_{FurnitureIds[i]}", list.transform, 300 + i * 200, 150, 150, 150).gameObject;
            Add<Button>(item);
            Img("Icon", item.transform, 300 + i * 200, 160, 120, 120).raycastTarget = false;
            Txt("Text_Name", item.transform, 300 + i * 200, 70);
            Add<DbListItem_Furniture>(item);
        }
        // Take(4) drops None, leaving one need text per block type in eBlockType order, stepping
        // down 60 px from y 700.
        selection.NeedBlocks = Enum.GetNames(typeof(eBlockType)).Take(4).Select((n, i) => Txt($"Text_Need{n}", selection.transform, 1200, 700 - i * 60)).ToArray();
        selection.SelectedName = Txt("Text_SelectedName", selection.transform, 1200, 800);
        selection.WarningText = Txt("Text_Warning", selection.transform, 960, 900, "Not enough blocks!").gameObject;
        Add<Animation_Manager>(selection.WarningText);
        selection.SelectFrame = Img("SelectFrame", selection.transform, 0, 0, 160, 160).gameObject;
        // The frame doesn't catch raycasts, so laying it over an item leaves the item clickable.
        selection.SelectFrame.GetComponent<Image>().raycastTarget = false;
        selection.MakeButton = Btn("Btn_Making", selection.transform, 1700, 150, "Make");

        // Furniture making: the play ground that takes the blueprint, the block items and the make button.
        var making = Window<DbWindow_FurnitureMaking>("Window_Making", go.transform);
        lobby._window_Making = making;
        Add<FurnitureMakingPlayGroundRoot>(Node("PlayGround", making.transform, 0, 0));
        // Items take the block type names, the same names used for the registered Drag prefabs and
        // block sprites.
        var blocks = Enum.GetNames(typeof(eBlockType)).Take(4).ToArray();
        for (int i = 0; i < 4; i++)
        {
            var item = Img(blocks[i], making.transform, 400 + i * 200, 150, 150, 150).gameObject;
            Txt("Text_Count", item.transform, 400 + i * 200, 80);
            Add<DbListItem_DragBlock>(item);
        }
        making.MakeButton = Btn("Btn_Make", making.transform, 1700, 150, "Make");

        var arrangement = Window<DbWindow_FurnitureArrangement>("Window_Arrangement", go.transform);
        lobby._window_Arrangement = arrangement;
        // These loads find the prefabs that RegisterAssets registered, which is why assets must
        // come first.
        arrangement.ListItemPrefab = Resources.Load<GameObject>("04. Prefab/ListItem_DragFurniture");
        arrangement.Content = Node("Content", arrangement.transform, 150, 130).transform;

        var gallery = Window<DbWindow_PictureGallery>("Window_PictureGallery", go.transform);
        lobby._window_PictureGallery = gallery;
        gallery.ListItemPrefab = Resources.Load<GameObject>("04. Prefab/ListItem_Picture");
        gallery.ListRoot = Node("Pictures", gallery.transform, 960, 540).transform;

        // The lobby's ranking window is a TempTemp with a fixed message and an exit button.
        var temp = Window<TempTemp>("Window_Ranking", go.transform);
        lobby._window_Temp = temp;
        Txt("Text_Ranking", temp.transform, 960, 700, "Ranking is coming soon.");
        temp.ExitButton = Btn("Btn_TempExit", temp.transform, 1700, 900, "Exit");
        return lobby;
    }

    static JScene BuildQuiz(Transform parent)
    {
        var go = Node("DbScene_Quiz", parent, 960, 540);
        go.SetActive(false);
        var quiz = Add<DbScene_Quiz>(go);

        var select = quiz._window_Select = Window<DbWindow_QuizSelect>("Window_QuizSelect", go.transform);
        // The six stage buttons and their six star rows share one index.
        select.StageButtons = new Button[6];
        select.Level_Stars = new Level_Stars[6];
        var fill = Resources.Load<Sprite>("01. Texture/StarFill");
        var empty = Resources.Load<Sprite>("01. Texture/StarEmpty");
        for (int i = 0; i < 6; i++)
        {
            select.StageButtons[i] = Btn($"Btn_Stage{i + 1}", select.transform, 210 + i * 300, 540, $"Stage {i + 1}");
            var stars = select.Level_Stars[i] = Add<Level_Stars>(Node($"Stars{i + 1}", select.StageButtons[i].transform, 210 + i * 300, 460));
            stars.star_fill = fill;
            stars.star_empty = empty;
            // Three stars sit 40 px apart, starting 40 px left of their stage's centre; stage 1
            // gets x 170, 210 and 250.
            stars.star_image = Enumerable.Range(0, 3).Select(s => Img($"Star{s + 1}", stars.transform, 170 + i * 300 + s * 40, 460, 36, 36)).ToArray();
        }

        var play = quiz._window_Play = Window<DbWindow_QuizPlay>("Window_QuizPlay", go.transform);
        play.Question = Txt("Text_Question", play.transform, 960, 800);
        play.QuizNumber = Txt("Text_QuizNumber", play.transform, 200, 1000);
        play.QuestionImage = Img("QuestionImage", play.transform, 1500, 800, 400, 228);
        play.RewardCondition = Txt("Text_RewardCondition", play.transform, 1500, 1000);
        play.RewardIcon = Img("RewardIcon", play.transform, 1400, 1000, 60, 60);
        play.Button_Answers = new Button[4];
        play.Text_Answers = new Text[4];
        for (int i = 0; i < 4; i++)
        {
            play.Button_Answers[i] = Btn($"Btn_Answer{i + 1}", play.transform, 360 + i * 400, 400);
            // The includeInactive search finds the label Btn placed on the child named Text, since
            // the button's own object has an Image, not a Text.
            play.Text_Answers[i] = play.Button_Answers[i].GetComponentInChildren<Text>(true);
        }
        play._Hit_Button = Btn("Btn_Hint", play.transform, 1700, 700, "Hint");
        play.Popup_Hint = Node("Popup_Hint", play.transform, 960, 600);
        play.Text_Hint = Txt("Text_Hint", play.Popup_Hint.transform, 960, 640);
        play._Hit_Close = Btn("Btn_HintClose", play.Popup_Hint.transform, 960, 540, "Close");
        play.PauseButton = Btn("Btn_Pause", play.transform, 1800, 1000, "Pause");
        play.Popup_Pause = Node("Popup_Pause", play.transform, 960, 540);
        Txt("Text_Paused", play.Popup_Pause.transform, 960, 640, "Paused");
        play.PauseClose = Btn("Btn_PauseClose", play.Popup_Pause.transform, 960, 540, "Continue");
        play.FeedBack_Popup = Node("FeedBack_Popup", play.transform, 960, 540);
        play.FeedBack_Answer = Node("FeedBack_Answer", play.FeedBack_Popup.transform, 960, 540);
        Txt("Text_Correct", play.FeedBack_Answer.transform, 960, 640, "Correct!");
        play.FeedBack_AnswerCloseButton = Btn("Btn_AnswerClose", play.FeedBack_Answer.transform, 960, 540, "Next");
        play.FeedBack_Wrong = Node("FeedBack_Wrong", play.FeedBack_Popup.transform, 960, 540);
        play.Text_Explanation = Txt("Text_Explanation", play.FeedBack_Wrong.transform, 960, 640);
        play.SuccessIndex = Txt("Text_SuccessIndex", play.FeedBack_Wrong.transform, 960, 700);
        play.FeedBack_WrongCloseButton = Btn("Btn_WrongClose", play.FeedBack_Wrong.transform, 960, 540, "Try again");
        play._Tuto = Node("Tutorial", play.transform, 960, 540);
        // The hint, pause and feedback popups start hidden.
        foreach (var popup in new[] { play.Popup_Hint, play.Popup_Pause, play.FeedBack_Popup }) popup.SetActive(false);

        var timer = quiz._timer = Add<UI_Timer>(Node("Timer", play.transform, 960, 1000));
        timer._text_time = Txt("Text_Time", timer.transform, 960, 1000);
        // The cast holds because Node always creates the object with a RectTransform.
        timer._img_timer = (RectTransform)Img("Img_Timer", timer.transform, 900, 1000, 40, 40).transform;

        var result = quiz._window_Result = Window<DbWindow_QuizResult>("Window_QuizResult", go.transform);
        result.RewardRoot = Node("RewardRoot", result.transform, 960, 400).transform;
        // There are 25 reward slots, nine to a row 100 px apart, with each row 90 px lower. Slot
        // 10 (i 9) starts the second row at (560, 390), and slot 25 (i 24) lies at (1160, 300).
        for (int i = 0; i < 25; i++) Img($"Reward{i + 1}", result.RewardRoot, 560 + i % 9 * 100, 480 - i / 9 * 90, 80, 80);
        result.BonusBlock = Img("BonusBlock", result.transform, 1560, 480, 80, 80);
        result.BonusBlock.gameObject.SetActive(false);
        result.UserName = Txt("Text_UserName", result.transform, 960, 900);
        result.QuziRank = Txt("Text_Rank", result.transform, 960, 840);
        result.Score = Txt("Text_Score", result.transform, 960, 780);
        result.CumulativeScore = Txt("Text_CumulativeScore", result.transform, 960, 720);
        result.AnswerCount = Txt("Text_AnswerCount", result.transform, 960, 660);
        result.FailCount = Txt("Text_FailCount", result.transform, 960, 600);
        result.ReStart = Btn("Btn_ReStart", result.transform, 660, 200, "Restart");
        result.ShowRank = Btn("Btn_ShowRank", result.transform, 960, 200, "Rank");
        result.ExitQuiz = Btn("Btn_ExitQuiz", result.transform, 1260, 200, "Exit");
        return quiz;
    }

    /// <summary>Prefabs, sprites and blueprints that the scripts load by path.</summary>
    static void RegisterAssets()
    {
        // Take(4) skips None. Each drag prefab's Drag_Block uses the prefab's own Image, which
        // doesn't catch raycasts, so it doesn't hide what lies under the pointer.
        foreach (var kind in Enum.GetNames(typeof(eBlockType)).Take(4))
        {
            Resources.Register($"01. Texture/PuzzleBlock/{kind}", new Sprite());
            var drag = Prefab($"04. Prefab/Drag{kind}", true);
            Add<Drag_Block>(drag)._image = Add<Image>(drag);
            drag.GetComponent<Image>().raycastTarget = false;
        }
        Resources.Register("01. Texture/StarFill", new Sprite());
        Resources.Register("01. Texture/StarEmpty", new Sprite());

        // counts[f][kind] holds how many blocks of each kind piece f costs, in the table's order.
        var counts = DataInfoCounts();
        for (int f = 0; f < FurnitureIds.Length; f++)
        {
            var id = FurnitureIds[f];
            Resources.Register($"01. Texture/Furniture/{id}", new Sprite());

            // The blueprint: one square zone for each block the piece costs, in a row; corners wound clockwise on screen.
            var blueprint = Prefab($"04. Prefab/Furnitures/Making/{id}", true);
            // n counts zones across all four kinds, so every zone of a piece gets its own slot and
            // name.
            int n = 0;
            for (int kind = 0; kind < 4; kind++)
                for (int c = 0; c < counts[f][kind]; c++, n++)
                {
                    // Zones run left to right 110 px apart, twelve to a row, wrapping 110 px
                    // lower; the 13th zone (n 12) goes to (300, 590).
                    float x = 300 + (n % 12) * 110, y = 700 - (n / 12) * 110;
                    var zone = Node($"Zone{n}_{(eBlockType)kind}", blueprint.transform, x, y);
                    // Only HalfCircle zones get the half-circle block type.
                    var block = kind == (int)eBlockType.HalfCircle ? Add<DotLine_Block_Half_Circle>(zone) : Add<DotLine_Block>(zone);
                    block._type = (eBlockType)kind;
                    // The corners sit 40 px from the centre, making an 80 px square within the 110
                    // px spacing.
                    Node("TL", zone.transform, x - 40, y + 40);
                    Node("TR", zone.transform, x + 40, y + 40);
                    Node("BR", zone.transform, x + 40, y - 40);
                    Node("BL", zone.transform, x - 40, y - 40);
                }

            // The placed piece: a model with a collider to tap, and a base stretched over its cells.
            var piece = Prefab($"04. Prefab/Furnitures/BathObj/{id}", false);
            // cell_count comes from FurnitureCells by index, so piece 1003 covers 3 cells.
            Add<BathObject>(piece).cell_count = FurnitureCells[f];
            // The model is raised 0.5 above the piece's origin; the base stays at the origin.
            var model = Node3D("Model", piece.transform, new Vector3(0f, 0.5f, 0f));
            Add<MeshRenderer>(model);
            Add<BoxCollider>(model);
            Add<MeshRenderer>(Node3D("Base", piece.transform, Vector3.zero));
        }

        var dragItem = Prefab("04. Prefab/ListItem_DragFurniture", true);
        ((RectTransform)dragItem.transform).sizeDelta = new Vector2(220, 220);
        var dragFurniture = Add<DbListItem_DragFurniture>(dragItem);
        dragFurniture._Icon = Add<Image>(dragItem);
        dragFurniture._SelectFrame = Img("SelectFrame", dragItem.transform, 0, 0, 230, 230);
        dragFurniture._SelectFrame.gameObject.SetActive(false);

        var picture = Prefab("04. Prefab/ListItem_Picture", true);
        Add<DbListItem_Picture>(picture).Icon = Add<Image>(picture);
    }

    /// <summary>The four block counts of each piece, read from the furniture table as the game reads it.</summary>
    static int[][] DataInfoCounts()
    {
        var table = new System.Collections.Generic.Dictionary<string, DataInfo_Furniture>();
        // With clear and overwrite both false, a repeated id in the table throws from Add.
        CsvParser.Load<string, DataInfo_Furniture>(table, "Furnitures", "03. Data/");
        // An id missing from the table throws KeyNotFoundException here. If the table asset is
        // missing, Load only logs and the dictionary stays empty, so the same exception follows.
        return FurnitureIds.Select(id => new[] { table[id].block0_count, table[id].block1_count, table[id].block2_count, table[id].block3_count }).ToArray();
    }

    static GameObject Prefab(string path, bool ui)
    {
        // The object takes the last path segment as its name, so "04.
        // Prefab/Furnitures/BathObj/1001" gives "1001". Only UI prefabs get a RectTransform.
        var go = ui ? new GameObject(path.Substring(path.LastIndexOf('/') + 1), typeof(RectTransform)) : new GameObject(path.Substring(path.LastIndexOf('/') + 1));
        Resources.Register(path, go);
        return go;
    }

    public static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();

    static GameObject Node3D(string name, Transform parent, Vector3 position = default)
    {
        var go = new GameObject(name);
        // The position is set after parenting and in world space, so every position passed here
        // and to Node is absolute, not relative to the parent.
        go.transform.SetParent(parent, false);
        go.transform.position = position;
        return go;
    }

    static GameObject Node(string name, Transform parent, float x, float y, float w = 0, float h = 0)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.transform.position = new Vector3(x, y, 0);
        ((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
        return go;
    }

    static Canvas Canvas(string name, Transform parent) => Add<Canvas>(Node(name, parent, 0, 0));

    static T Window<T>(string name, Transform parent) where T : Component
    {
        var go = Node(name, parent, 960, 540);
        // Each window starts inactive before its component is added.
        go.SetActive(false);
        return Add<T>(go);
    }

    static Image Img(string name, Transform parent, float x, float y, float w, float h) => Add<Image>(Node(name, parent, x, y, w, h));

    static Text Txt(string name, Transform parent, float x, float y, string text = "")
    {
        var t = Add<Text>(Node(name, parent, x, y));
        t.text = text;
        // Labels never catch raycasts, so a click on a button's label reaches the button.
        t.raycastTarget = false;
        return t;
    }

    static Button Btn(string name, Transform parent, float x, float y, string label = "")
    {
        // A button is a 180 x 60 image with a label at the same point. The Button is added last,
        // after its Image and label exist.
        var go = Img(name, parent, x, y, 180, 60).gameObject;
        Txt("Text", go.transform, x, y, label);
        return Add<Button>(go);
    }
}

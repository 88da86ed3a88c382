/*
 * Runs the lobby. Awake initialises five sub-windows and wires the direct child buttons of the
 * base UI root by their names. SetLobbyState is the single switch: it closes every window and
 * clears every selection image, then opens the window and image for the new state. OnEnable
 * activates the current house, selects the normal camera controller and registers SetLobbyState as
 * the "SetLobbyState" event handler, which OnDisable removes again. While no window is open,
 * Update turns left clicks on the grid into walk targets for the character.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

namespace Zensator.DinoBlock
{
    public class DbScene_Lobby : JScene
    {
        public GameObject _baseUIRoot;
        public Character _character;
        public ParticleSystem _click_way_particle;

        // Window List
        public DbWindow_FurnitureMakingSelection _window_MakingSelection;

        public DbWindow_FurnitureMaking _window_Making;
        public DbWindow_FurnitureArrangement _window_Arrangement;
        public DbWindow_PictureGallery _window_PictureGallery;
        public TempTemp _window_Temp;

        public GameObject[] _Image_Selects;

        private int BonusCount;     //부른 정답 수
        private int AnswerCount;    //제출한 답안 수
        private int FailCount;      //실패 수

        private int _quizIndex;

        public int CurrentScore { get; private set; }

        public eLobbySceneState CurrentState { get; private set; } = eLobbySceneState.None;

        public void SetLobbyState(eLobbySceneState state)
        {
            // Choosing the current state again does nothing, so clicking the open tab neither
            // closes nor reopens its window.
            if (CurrentState == state) return;

            _window_MakingSelection.CloseSubWindow();
            _window_Making.CloseSubWindow();
            _window_Arrangement.CloseSubWindow();
            _window_PictureGallery.CloseSubWindow();
            _window_Temp.CloseSubWindow();

            // All images are cleared first, so only the image for the new state stays lit. The
            // None state leaves every window closed and no image lit.
            for (int i = 0; i < _Image_Selects.Length; i++)
            {
                _Image_Selects[i].gameObject.SetActive(false);
            }

            switch (state)
            {
                case eLobbySceneState.FurnitureMakingSelection:
                    // Selection and making share image 0, so the same tab stays highlighted when
                    // moving from one to the other.
                    _Image_Selects[0].gameObject.SetActive(true);
                    _window_MakingSelection.OpenSubWindow();
                    break;

                case eLobbySceneState.FurnitureMaking:
                    _Image_Selects[0].gameObject.SetActive(true);
                    _window_Making.OpenSubWindow();
                    break;

                case eLobbySceneState.FurnitureArrangement:
                    _Image_Selects[1].gameObject.SetActive(true);
                    _window_Arrangement.OpenSubWindow();
                    break;

                case eLobbySceneState.PictureGallery:
                    _Image_Selects[2].gameObject.SetActive(true);
                    _window_PictureGallery.OpenSubWindow();
                    break;

                case eLobbySceneState.Ranking:
                    // Ranking uses the fourth image, so _Image_Selects needs at least four entries
                    // for this state.
                    _Image_Selects[3].gameObject.SetActive(true);
                    _window_Temp.OpenSubWindow();
                    break;
            }

            // The state is stored only after the windows change, so the early return above always
            // compares against the previous state.
            CurrentState = state;
        }

        public void Awake()
        {
            _window_MakingSelection.Init();
            _window_Making.Init();
            _window_Arrangement.Init();
            _window_PictureGallery.Init();
            _window_Temp.Init();

            if (null != _baseUIRoot)
            {
                // Only direct children are scanned; buttons nested deeper are not wired.
                int childs = _baseUIRoot.transform.childCount;
                for (int i = 0; i < childs; i++)
                {
                    var button = _baseUIRoot.transform.GetChild(i).GetComponent<Button>();
                    if (null != button)
                    {
                        AddBaseListenerButton(button);
                    }
                }
            }
        }

        private void AddBaseListenerButton(Button button)
        {
            // This clears listeners added from script, so wiring the same button again does not
            // stack duplicate handlers.
            button.onClick.RemoveAllListeners();
            eLobbySceneState windowType = eLobbySceneState.None;

            // Buttons are matched by their GameObject name. A button with any other name gets no
            // listener from script.
            switch (button.name)
            {
                case "Btn_FurnitureMakingSelection":
                    windowType = eLobbySceneState.FurnitureMakingSelection;
                    break;
                case "Btn_FurnitureArrangement":
                    windowType = eLobbySceneState.FurnitureArrangement;
                    break;
                case "Btn_PictureGallery":
                    windowType = eLobbySceneState.PictureGallery;
                    break;
                case "Btn_Ranking":
                    windowType = eLobbySceneState.Ranking;
                    break;
                case "Btn_Quiz":
                    button.onClick.AddListener(() =>
                    {
                        JSoundManager.Instance.PlayEffect2("Click");

                        // Resetting to None closes any open window before the quiz scene is
                        // loaded.
                        SetLobbyState(eLobbySceneState.None);

                        JSceneManager.Instance.ChangeScene(nameof(DbScene_Quiz));
                    });
                    return;
                case "Btn_Exit":
                    button.onClick.AddListener(() =>
                    {
                        JSoundManager.Instance.PlayEffect2("Click");

                        JWindow_MessageBox.OpenMessageBox();
                    });
                    return;
                default:
                    return;
            }

            // Each closure captures its own windowType at wiring time, so every button keeps the
            // state chosen by its name.
            button.onClick.AddListener(() =>
            {
                JSoundManager.Instance.PlayEffect2("Click");

                SetLobbyState(windowType);
            });
        }

        public override void OnEnable()
        {
            base.OnEnable();

            DbHouse.Current.Active();
            DbRoot.Instance.ChangeCameraController(eCameraControllerType.Normal);

            // If CurrentState is already None, the SetLobbyState(None) call below returns at once.
            // In that case these direct calls are what close the windows on enable.
            _window_MakingSelection.CloseSubWindow();
            _window_Making.CloseSubWindow();
            _window_Arrangement.CloseSubWindow();
            _window_PictureGallery.CloseSubWindow();


            // OnDisable passes the same method group, so the handler removed there matches the one
            // added here.
            JEventHandler.RegisterEvent<eLobbySceneState>("SetLobbyState", SetLobbyState);

            SetLobbyState(eLobbySceneState.None);
        }

        public override void OnDisable()
        {
            base.OnDisable();

            DbHouse.Current.DeActive();

            JEventHandler.UnregisterEvent<eLobbySceneState>("SetLobbyState", SetLobbyState);
        }

        public void Update()
        {
            // Click-to-move works only while no window is open, only for the left button and only
            // when the pointer is not over UI.
            if (CurrentState == eLobbySceneState.None && Input.GetMouseButtonDown(0) && !JUtil.IsPointerOverUIObject(Input.mousePosition))
            {
                RaycastHit hit;
                // The mask 1 << layer index limits the ray to colliders on the Grid layer, and
                // float.MaxValue gives it no practical length limit.
                if (Physics.Raycast(JSceneManager.Instance._cam.ScreenPointToRay(Input.mousePosition), out hit, float.MaxValue, 1 << LayerMask.NameToLayer("Grid")))
                {
                    Data_Cell cell = GridTile.GetGridInfo(hit.point);
                    if (cell != null)
                    {
                        // For an occupied cell, the target becomes the neighbour that
                        // GetNearNeighborCell picks relative to the character's position.
                        if (!cell.IsEmpty)
                            cell = cell.GetNearNeighborCell(_character.transform.position);
                        
                        _character.SetTargetPos(cell._pos);
                        // The click marker is moved to the same cell position and played again.
                        _click_way_particle.transform.position = cell._pos;
                        _click_way_particle.Play();
                    }
                }
            }
        }
    }
}

/*
 * Scene root that stores itself as the static Instance and holds managers, settings and window
 * references set in the inspector. Awake sets the GUI prefab path, prepares network data, picks
 * the house and the first camera controller, and loads the quiz tables. Start then changes to the
 * start scene. ChangeCameraController swaps the active controller by enum index: it deactivates
 * the old one and activates and resets the new one.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zensator.DinoBlock
{
    public class DbRoot : MonoBehaviour
    {
        public static DbRoot Instance;


        public const string _rootpath = "03. Data/";
        public static bool IsLoad { get; private set; }


        /// <summary>
        /// IsLoad is static, so the tables load once per run even if another DbRoot wakes later.
        /// All four tables fill the same _quiz_dic.
        /// </summary>
        public void LoadDatas() {
            if (IsLoad)
                return;

            IsLoad = true;

            CsvParser.Load<int, DataInfo_Quiz>(_quiz_dic, "Q3", _rootpath);
            CsvParser.Load<int, DataInfo_Quiz>(_quiz_dic, "Q4", _rootpath);
            CsvParser.Load<int, DataInfo_Quiz>(_quiz_dic, "Q5", _rootpath);
            CsvParser.Load<int, DataInfo_Quiz>(_quiz_dic, "Q6", _rootpath);
        }


        public NManager Manager = new NManager();
        public NGameSetting GameSetting = new NGameSetting();
        public NWindowSetting WindowSetting = new NWindowSetting();


        public Dictionary<int, DataInfo_Quiz> _quiz_dic = new Dictionary<int, DataInfo_Quiz>();

        [Serializable]
        public class NManager
        {
            public JSceneManager SceneManager;
            public JSoundManager SoundManager;
            public DbHouse House;
            public DbMainActor MainActor;
            public DDCanvas DDCanvas;

            public DbCameraController[] CameraControllers;

        }



        [Serializable]
        public class NGameSetting
        {
            public bool Sound = true;
            public int StartStage = 1;
            public float GameSpeed = 1.0f;

            public string StartScene = "DbScene_Lobby";
        }

        [Serializable]
        public class NWindowSetting
        {
            public GameObject Ranking;
            public GameObject PictureGallery;
            public GameObject Tutorial;
        }




        public DbHouse House => Manager.House;
        public DbMainActor MainActor => Manager.MainActor;
        public DbHouse CurrentHouse => DbHouse.Current;

        public DbCameraController ActiveCameraController { get; set; }

        public Camera UnityCamera => ActiveCameraController.UnityCamera;


        public void Awake() {
            Instance = this;

            JWindow_base.GuiPath = "Assets/Data/07. DinoBlock/02. Gui/Prefabs/";

            DbNetDataCenter.InitVirtualDatas();

            DbHouse.Current = Manager.House;
            // CameraControllers needs at least one entry; the first is active until
            // ChangeCameraController is called.
            ActiveCameraController = Manager.CameraControllers[0];

            LoadDatas();
        }

        /// <summary>
        /// Start runs after Awake, so the scene change begins with data loaded and a camera chosen.
        /// </summary>
        public void Start() {
            changeStartScene();
        }

        private void changeStartScene() {
            Manager.SceneManager.ChangeScene(GameSetting.StartScene);
        }

        public void ChangeCameraController(eCameraControllerType ct) {
            if (ActiveCameraController != null)
                ActiveCameraController.gameObject.SetActive(false);

            // The enum value is the array index, so the CameraControllers order must match
            // eCameraControllerType; an empty slot is skipped by the null check.
            ActiveCameraController = Manager.CameraControllers[(int)ct];

            if (ActiveCameraController != null) {
                ActiveCameraController.gameObject.SetActive(true);
                ActiveCameraController.ResetCamera();
            }
        }


    }

}

/*
 * Runs the entrance screen. Awake loads star data and wires the start, exit and four class
 * buttons, and OnEnable hides the class picker. The start button plays a sound, logs in when not
 * yet logged in and shows the class picker. Picking a class stores a school year from 3 to 6 in
 * the shared user data, then moves to the quiz scene in manager mode or to the lobby otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zensator.DinoBlock
{
    public class DbScene_Enterance : JScene
    {
        public Button GameStart;
        public Button GameExit;

        public GameObject SelectClass;
        public Button[] ClassButtons;

        public void ChangeScene()
        {
            // Scene names come from nameof, so each target scene must be known to the scene
            // manager under its class name.
            if (DbNetDataCenter.IsManagerMode == true) JSceneManager.Instance.ChangeScene(nameof(DbScene_Quiz));
            else JSceneManager.Instance.ChangeScene(nameof(DbScene_Lobby));
            return;
        }

        public void Awake()
        {
            StarDataManager.Instance.GetStarData();

            GameStart.onClick.AddListener(() =>
            {
                JSoundManager.Instance.PlayEffect2("StartButton");

                // The class picker is shown right after Login is called, without waiting for the
                // login to finish.
                if (!NetworkManager.isLogin) NetworkManager.Login();
                SelectClass.SetActive(true);
            });
            GameExit.onClick.AddListener(() =>
            {
                JSoundManager.Instance.PlayEffect2("Click");

                Application.Quit();
            });

            // ClassButtons needs at least four entries. Buttons 0 to 3 set years 3 to 6 in order.
            ClassButtons[0].onClick.AddListener(() =>
            {
                DbNetDataCenter.User.SchoolClass = 3;
                JSoundManager.Instance.PlayEffect2("StartButton");
                ChangeScene();
            });

            ClassButtons[1].onClick.AddListener(() =>
            {
                DbNetDataCenter.User.SchoolClass = 4;
                JSoundManager.Instance.PlayEffect2("StartButton");
                ChangeScene();
            });

            ClassButtons[2].onClick.AddListener(() =>
            {
                DbNetDataCenter.User.SchoolClass = 5;
                JSoundManager.Instance.PlayEffect2("StartButton");
                ChangeScene();
            });

            ClassButtons[3].onClick.AddListener(() =>
            {
                DbNetDataCenter.User.SchoolClass = 6;
                JSoundManager.Instance.PlayEffect2("StartButton");
                ChangeScene();
            });
        }

        public void Start()
        {
        }

        public override void OnEnable()
        {
            base.OnEnable();
            // The picker is hidden on every enable, so coming back to this scene starts again at
            // the start button.
            SelectClass.SetActive(false);
        }

        public override void OnDisable()
        {
        }
    }
}

using System.Collections;
using System.Collections.Generic;
using System.Linq;
#if UNITY_5_3 || UNITY_5_4 || UNITY_5_5 || UNITY_5_6 || UNITY_2017_1_OR_NEWER
using UnityEngine.SceneManagement;
#endif
using UnityEngine;

namespace Zensator
{
    public class JSceneManager : MonoBehaviour
    {
                public static JSceneManager Instance;

        
                public IDictionary<string, JScene> Scenes
                {
                    get { return _scenes; }
                }

        
                public JScene ActiveScene
                {
                    get { return JScene.Current; }
                    set { JScene.Current = value;  }
                }

                protected JScene _startScene;
                public JScene StartScene
                {
                    get { return _startScene; }
                }

                public Camera _cam;
                public JScene Scene_Enterance;
                public JScene Scene_Lobby;
                public JScene Scene_Quiz;

                public void Awake()
                {
                    Instance = this;

                    AddScene(Scene_Enterance);
                    AddScene(Scene_Lobby);
                    AddScene(Scene_Quiz);

                    _startScene = Scene_Enterance;
                }

                public virtual void Start()
                {
                    if (StartScene != null)
                    {
                        ChangeScene(StartScene.name);
                    }
                }

        
                public IDictionary<string, JScene> _scenes = new Dictionary<string, JScene>();

        
                public void AddScene(JScene scene)
                {
                    _scenes[scene.Name] = scene;
                }

        
                public void RemoveScene(JScene scene)
                {
                    if (null == scene)
                    {
                        return;
                    }

                    _scenes.TryRemove(scene.Name);
                    Destroy(scene.gameObject);
                }

        
                public JScene FindScene(string key)
                {
                    JScene foundScene;
                    _scenes.TryGetValue(key, out foundScene);

                    return foundScene;
                }

        
                public JScene GetFirstScene()
                {
                    return _scenes.Values.FirstOrDefault();
                }

        
                public void ChangeScene(string sceneName)
                {
                    var scene = FindScene(sceneName);
                    if (scene != null)
                    {
                        StartCoroutine(ChangeScene(scene));
                    }
                                
                }

                IEnumerator ChangeScene(JScene scene)
                {
                    if (ActiveScene == scene)
                    {
                        ActiveScene.gameObject.SetActive(true);
                        yield break;
                    }

                    yield return JSingleton<JWindowManager>.Instance.coroutine_fadeIn(1f);

                    if (ActiveScene != null) ActiveScene.gameObject.SetActive(false);
            ActiveScene = scene;
            if (scene != null) scene.gameObject.SetActive(true);

                    yield return new WaitForSeconds(0.5f);
                    yield return JSingleton<JWindowManager>.Instance.coroutine_fadeOut(1f);
                }

    }
}

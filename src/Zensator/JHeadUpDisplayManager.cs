/*
 * Singleton that owns the list of HUD canvases and builds labels from prefabs. On Awake it finds
 * or uses a UI Canvas and adds two JHeadUpDisplayCanvas components to it, both bound to
 * Camera.main: an Overlay2D one, kept as the default, and a World3D one. MakeHud then loads a
 * prefab by name, hands the label to the first canvas of the requested type, and registers it
 * there.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Zensator
{
    public class JHeadUpDisplayManager : JSingleton<JHeadUpDisplayManager>
    {
        #region variables
        [SerializeField] protected List<JHeadUpDisplayCanvas> _hudCanvas = new List<JHeadUpDisplayCanvas>();
        [SerializeField] protected JHeadUpDisplayCanvas _defaultHudCanvas;      // 기본 Overlay
        [SerializeField] protected Canvas _defaultCanvas;       // UGUI Overlay 용
        [SerializeField] protected Canvas _damageFontCanvas;    // 데미지 표시되는 캔버스
        [SerializeField] protected string _prefabPrefix;
        [SerializeField] protected GameObject _damageFontPrefab;
        #endregion


        #region accessor
        public List<JHeadUpDisplayCanvas> HudCanvas => _hudCanvas;
        public JHeadUpDisplayCanvas DefaultHudCanvas => _defaultHudCanvas;
        public Canvas DefaultCanvas => _defaultCanvas;
        public Canvas DamageFontCanvas => _damageFontCanvas;
        #endregion



        #region methods
        public virtual void Awake()
        {
            // basic canvas
            if (null == _defaultCanvas)
                _defaultCanvas = FindObjectOfType<Canvas>();
            if (_defaultCanvas != null)
            {
                _defaultHudCanvas = MakeHudCanvas(eHudType.Overlay2D, _defaultCanvas, Camera.main);
                MakeHudCanvas(eHudType.World3D, _defaultCanvas, Camera.main);
            }

            if (null == _damageFontCanvas)
                _damageFontCanvas = _defaultCanvas;
        }


        public bool AddHudCanvas(JHeadUpDisplayCanvas hud_canvas)
        {
            if (null == hud_canvas)
                return false;

            _hudCanvas.Add(hud_canvas);

            return true;
        }

        public JHeadUpDisplayCanvas MakeHudCanvas(eHudType hud_type, Canvas canvas, Camera camera)
        {
            // The component is added to the given Canvas's game object, so several HUD canvases
            // can share one Canvas.
            var hud_canvas = canvas.gameObject.AddComponent<JHeadUpDisplayCanvas>();
            hud_canvas.Initialize(hud_type,canvas, camera);
            AddHudCanvas(hud_canvas);
            return hud_canvas;
        }

        public JHeadUpDisplayCanvas GetHudCanvas(int idx)
        {
            if (_hudCanvas.Count <= idx)
                return null;
            return _hudCanvas[idx];
        }

        public JHeadUpDisplayCanvas GetHudCanvas(eHudType type)
        {
            // Returns the earliest list entry with that type, or null when none matches.
            return _hudCanvas.FirstOrDefault(h => h.HudType == type);
        }

        public async Task<JHeadUpDisplay> MakeHud(eHudType hud_type, string prefab_name, Transform targetTM, Transform parentTM = null)
        {
            // The asset key is _prefabPrefix followed by prefab_name. A failed load, or a prefab
            // without a JHeadUpDisplay, yields null.
            var hud_obj = await JAssetManager.InstantiateAsync(_prefabPrefix + prefab_name, Vector3.zero, Quaternion.identity, null, false);
            if (null == hud_obj || null == hud_obj.GetComponent<JHeadUpDisplay>())
                return null;

            var hud = hud_obj.GetComponent<JHeadUpDisplay>();
            var hudCanvas = GetHudCanvas(hud_type);
            hud.Initialize(hudCanvas, targetTM, parentTM);
            hudCanvas.AddHud(hud);
            return hud;
        }
        #endregion
    }
}

/*
 * Moves a UI label each frame to follow a target Transform raised by a vertical offset, either in
 * screen pixels (Overlay2D) or at a world position with optional camera-facing rotation (World3D).
 * The owning JHeadUpDisplayCanvas supplies the HUD type and camera. Its distance fade calls
 * SetAlpha, which also switches the label's object on or off. Initialize must run before
 * LateUpdate, since both read the canvas.
 */
using UnityEngine;

namespace Zensator
{
    public class JHeadUpDisplay : JObject
    {
        public static string _default_path = "SharedData/GUI/Prefabs/HUD/";

        [SerializeField]        protected eHudBillboardType _billboardType;
        [SerializeField]        protected float _offsetYPos;
        [SerializeField]        protected JHeadUpDisplayCanvas _hudCanvas;
        [SerializeField]        protected Transform _targetTM;

        protected CanvasGroup _canvas_group;

        // access
        public eHudBillboardType Billboard_type => _billboardType;
        public float OffsetYPos => _offsetYPos;
        public JHeadUpDisplayCanvas HudCanvas => _hudCanvas;
        public Transform TargetTM => _targetTM;
        public eHudType HudType => _hudCanvas.HudType;
        /// <summary>
        /// The point the label follows: the target raised by the offset.
        /// </summary>
        public Vector3 FollowedPosition => _targetTM.position + new Vector3(0f, _offsetYPos, 0f);

        /// <summary>
        /// The parent defaults to the canvas's own transform. This does not add the label to the
        /// canvas's list; the manager's MakeHud calls AddHud right after.
        /// </summary>
        public virtual void Initialize(JHeadUpDisplayCanvas hud_canvas, Transform targetTM, Transform parentTM = null)
        {
            _hudCanvas = hud_canvas;
            _targetTM   = targetTM;
            if (null == parentTM)
                parentTM = _hudCanvas.transform;
            transform.SetParent(parentTM);
            JEventHandler.ExecuteEvent(this, "OnHeadUpDisplayInitialized");
        }

        public override void Destroy()
        {
            // RemoveHud destroys this game object and drops it from the canvas list before the
            // base teardown runs.
            _hudCanvas.RemoveHud(this);
            base.Destroy();
        }

        public virtual void LateUpdate()
        {
            if (null == _targetTM)
                return;

            var pos = FollowedPosition;

            // A canvas with no camera picks up Camera.main here and keeps it for every later
            // label.
            if (null == _hudCanvas.Camera)
                _hudCanvas.Camera = Camera.main;
            var camera = _hudCanvas.Camera;

            if (eHudType.Overlay2D == HudType)
            {
                // A negative z means the point is behind the camera, where the projected x/y would
                // be mirrored, so x is pushed to -10000 to land off-screen.
                var screen_pos = camera.WorldToScreenPoint(pos);
                //keep object outside the view
                if (screen_pos.z < 0.0f)
                    screen_pos.x = -10000.0f;
                transform.position    = new Vector3(screen_pos.x, screen_pos.y, screen_pos.z);
                transform.localRotation = Quaternion.identity;
                transform.localScale = Vector3.one;
            }
            else if (eHudType.World3D == HudType)
            {
                transform.position = pos;
                // Mirror copies the full camera rotation; RotationY copies only its yaw, so the
                // label stays upright. Any other billboard type leaves rotation unchanged.
                if (eHudBillboardType.Mirror == _billboardType)
                {
                    transform.rotation = camera.transform.rotation;
                }
                else if (eHudBillboardType.RotationY == _billboardType)
                {
                    var rot = camera.transform.eulerAngles;
                    transform.rotation = Quaternion.Euler(0f, rot.y, 0f);
                }
            }
        }

        public void SetAlpha(float alpha)
        {
            if (null == _canvas_group)
                _canvas_group = gameObject.GetOrAddComponent<CanvasGroup>();
            _canvas_group.alpha = alpha;
            // Deactivating at zero alpha also stops this LateUpdate until the canvas's distance
            // fade calls SetAlpha again with a positive value.
            gameObject.SetActive(alpha > 0f);
        }
    }
}

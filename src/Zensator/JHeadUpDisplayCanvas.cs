/*
 * Holds the labels that share one HUD type and camera, and each frame fades them by their distance
 * from that camera. Labels are registered with AddHud and removed with RemoveHud or ClearHud, and
 * both of those also destroy the label objects. LateUpdate does nothing until both a Canvas and a
 * Camera are set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zensator
{
    public class JHeadUpDisplayCanvas : MonoBehaviour
    {
        [SerializeField]        protected eHudType _hudType = eHudType.Overlay2D;
        [SerializeField]        protected float _fadeDistance;
        [SerializeField]        protected Canvas _canvas;
        [SerializeField]        protected Camera _camera;

        protected List<JHeadUpDisplay> _huds = new List<JHeadUpDisplay>();

        // access
        public eHudType HudType => _hudType;
        public float FadeDistance => _fadeDistance;
        public Canvas Canvas => _canvas;
        public Camera Camera { get { return _camera; } set { _camera = value; } }

        // methods
        public void Initialize(eHudType hud_type, Canvas canvas, Camera camera)
        {
            _hudType = hud_type;
            _canvas = canvas;
            _camera = camera;
        }

        public virtual void LateUpdate()
        {
            if ((null == _canvas) || (null == _camera))
                return;

            if (eHudType.World3D == _hudType)
            {
                sort_huds();
            }

            // A _fadeDistance of zero or less turns fading off and leaves each label's alpha
            // untouched.
            if (_fadeDistance > 0f)
            {
                //distance fade
                var cam_pos = _camera.transform.position;
                foreach (var hud in _huds)
                {
                    // Measured at the point the label follows: an Overlay2D label sits at screen
                    // pixels, and a hidden label no longer moves.
                    var hud_pos = null == hud.TargetTM ? hud.transform.position : hud.FollowedPosition;
                    var from_cam = (cam_pos - hud_pos).magnitude;
                    // Alpha ramps over the 2 units past _fadeDistance. With _fadeDistance 10, a
                    // label 11 units away gets 0.5, one at 10 or closer gets 0 and is deactivated,
                    // and one at 12 or more gets 1.
                    var alpha = Mathf.InverseLerp(_fadeDistance, _fadeDistance + 2f, from_cam);
                    hud.SetAlpha(alpha);
                }
            }
        }

        public JHeadUpDisplay AddHud(JHeadUpDisplay hud)
        {
            if (null == hud)
                return null;
            _huds.Add(hud);
            return hud;
        }

        public bool RemoveHud(JHeadUpDisplay hud)
        {
            // Any non-null hud is destroyed and true is returned, whether or not it was in the
            // list.
            if (null == hud)
                return false;
            Destroy(hud.gameObject);
            _huds.Remove(hud);
            return true;
        }

        public void ClearHud()
        {
            foreach (var hud in _huds)
            {
                Destroy(hud.gameObject);
            }
            _huds.Clear();
        }

        public JHeadUpDisplay GetHud(int idx)
        {
            // Only the upper bound is checked; an index at or past the count gives null.
            if (_huds.Count <= idx)
                return null;
            return _huds[idx];
        }

        protected void sort_huds()
        {
        }
    }
}

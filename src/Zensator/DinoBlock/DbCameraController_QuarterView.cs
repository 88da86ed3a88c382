/*
 * Turns a quarter-view camera with the mouse. The base controller caches the Camera component that
 * sits on the same object. On each LateUpdate while the input system is active, the quarter-view
 * subclass first updates whether the mouse is captured and then rotates the camera from the mouse
 * movement. Capture starts only when the right or middle button goes down outside UI, and it ends
 * when either button is released. Both steps share the _mouseCapture flag, so they must run in
 * that order.
 */
using UnityEngine;

namespace Zensator.DinoBlock
{
    public class DbCameraController : DbBaseObject
    {
        protected Camera _unityCamera = null;
        public override Camera UnityCamera
        {
            get
            {
                // The component is fetched lazily, so this property also works when it is read
                // before Awake has cached it.
                if (null == _unityCamera)
                {
                    _unityCamera = GetComponent<Camera>();
                }
                return _unityCamera;
            }
        }

        public virtual eCameraControllerType ControllerType
        {
            get { return eCameraControllerType.Normal; }
        }

        public virtual void Awake()
        {
            _unityCamera = GetComponent<Camera>();
        }

        /// <summary>
        /// This does nothing here. The -1 default lets callers leave out the distance.
        /// </summary>
        public virtual void ResetCamera(float distance = -1f)
        {

        }
    }

    public class DbCameraController_QuarterView : DbCameraController
    {
        [System.Serializable]
        public class NSetting
        {
            public float MoveSpeed = 0.6f;    // 스피드 조절 값 → 조절해서 사용
            public float RotSpeed = 10f;    // 스피드 조절 값 → 조절해서 사용
            public float ZoomSpeed = 1f;    // 스피드 조절 값 → 조절해서 사용
        }

        public NSetting Setting;

        private bool _mouseCapture = false;

        public override void Awake()
        {
            base.Awake();
        }

        public void ResetCamera()
        {

        }

        /// <summary>
        /// LateUpdate runs after every Update, so the camera reacts to input after other scripts'
        /// Update calls in the same frame.
        /// </summary>
        public void LateUpdate()
        {
            if (!JInputSystem.IsActive)
            {
                return;
            }

            // Capture is updated before movement, so the frame in which a button goes down already
            // rotates the camera.
            updateInput();
            updateCameraMovement();
        }

        private void updateInput()
        {
            // A press over a UI element does not start capture, so dragging on panels never turns
            // the camera.
            if (Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))
            {
                if (!JUtil.IsPointerOverUIObject(Input.mousePosition))
                {
                    _mouseCapture = true;
                }
            }
            // Releasing either button ends capture, even while the other button is still held.
            if (Input.GetMouseButtonUp(1) || Input.GetMouseButtonUp(2))
            {
                _mouseCapture = false;
            }
        }

        private void updateCameraMovement()
        {
            if (_mouseCapture)
            {
                if (Input.GetMouseButton(1) || Input.GetMouseButton(2))
                {
                    Vector3 delta = JInputSystem.MouseMovement;
                    if (delta.magnitude <= 0f) return;

                    // Rotation happens only while the right button is held without the middle one.
                    // The middle button captures the mouse but does not rotate it.
                    if (!Input.GetMouseButton(2))
                    {
                        float deltaRot = Setting.RotSpeed;
                        // Yaw turns about the world Y axis, which keeps the horizon level. Pitch
                        // turns about the camera's own X axis at 0.3 of the speed, with the sign
                        // inverted. With RotSpeed 10, a delta of (5, 5) and deltaTime 0.02, yaw is
                        // 1 degree and pitch is -0.3 degrees.
                        _unityCamera.transform.Rotate(0f, delta.x * deltaRot * Time.deltaTime, 0f, Space.World);
                        _unityCamera.transform.Rotate(-delta.y * deltaRot * Time.deltaTime * 0.3f, 0f, 0f, Space.Self);
                    }
                }
            }
        }

        private void updateCameraZoomControl()
        {
            float zoomSpeed = Setting.ZoomSpeed;
            float wheel = JInputSystem.MouseScroll;

            if (wheel != 0f)
            {
                // The camera moves along its view direction by deltaTime * ZoomSpeed * wheel. For
                // example, ZoomSpeed 1, wheel 2 and deltaTime 0.02 move it 0.04 units forward, and
                // a negative wheel value moves it back.
                Vector3 newPos = _unityCamera.transform.position + _unityCamera.transform.forward * Time.deltaTime * zoomSpeed * wheel;
                _unityCamera.transform.position = RefindCameraClamp(newPos);
            }
        }

        public Vector3 RefindCameraClamp(Vector3 campos)
        {
            return campos;
        }
    }
}

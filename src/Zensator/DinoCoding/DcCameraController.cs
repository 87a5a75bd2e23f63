/*
 * Orbits the camera around a target point. Dragging with the left mouse button changes pitch and
 * yaw, and the scroll wheel changes the distance within set limits. Each frame the camera is
 * placed at that distance from SmoothTarget and turned to face it. Awake records the starting
 * poses of the target and the camera, and ResetCamera restores them whenever the component is
 * enabled. Update recomputes the pose unless the pointer is over UI, and TouchRange can limit
 * input to one half of the screen.
 */
using System;
using UnityEngine;

namespace Zensator.DinoCoding
{
    public class DcCameraController : DcBaseObject
    {
        [Serializable]
        public class NSetting
        {
            /// <summary>
            /// With both pitch limits at 0 by default, the clamp in updateCameraMovement pins pitch
            /// at 0, so dragging only changes yaw until these limits are changed in the inspector.
            /// </summary>
            public float MinXRotate = 0.0f;
            public float MaxXRotate = 0.0f;
            public float MinZoomLimit = 0.5f;
            public float MaxZoomLimit = 5.0f;
            public float Distance = 4.0f;
            public float ZoomSpeed = 0.2f;

            /// <summary>
            /// RotateXSpeed scales vertical mouse movement into pitch, and RotateYSpeed scales
            /// horizontal movement into yaw.
            /// </summary>
            public float RotateXSpeed = 0.3f;
            public float RotateYSpeed = 0.15f;
            /// <summary>
            /// Used only for the height of the target that Awake creates when none is assigned.
            /// </summary>
            public float TargetYOffset = 0.3f;
            public float MoveXSpeed = 100.0f;
            public float MoveYSpeed = 100.0f;
        }

        public NSetting Setting;
        public Transform SmoothTarget;

        /// <summary>
        /// Max has no case of its own in updateCameraMovement, so it behaves like All.
        /// </summary>
        public enum eTouchRange
        {
            All = 0,
            Left,
            Right,

            Max
        }
        [HideInInspector] public eTouchRange TouchRange;

        private Vector3 _initTargetPosition;
        private Vector3 _initPosition;
        private Quaternion _initTargetRotation;
        private Quaternion _initRotation;
        private float _initDistance;

        /// <summary>
        /// Pitch and yaw in degrees. They build the orbit rotation and are read back from the
        /// camera's angles in ResetCamera.
        /// </summary>
        private float _xRotate;
        private float _yRotate;
        float finaly;

        protected Camera _unityCamera;
        public virtual Camera UnityCamera
        {
            get
            {
                if (null == _unityCamera)
                    _unityCamera = GetComponent<Camera>();
                return _unityCamera;
            }
        }

        public override void Awake()
        {
            base.Awake();

            _unityCamera = GetComponent<Camera>();

            // Without an assigned target, one is created beside the camera (same parent) at the
            // origin, raised by TargetYOffset.
            if (null == SmoothTarget)
            {
                GameObject go = new GameObject("CameraTarget");
                go.transform.parent = transform.parent;
                SmoothTarget = go.transform;
                SmoothTarget.position = new Vector3(0.0f, Setting.TargetYOffset, 0.0f);
            }

            // These starting values are what ResetCamera restores. Awake runs before OnEnable, so
            // they are set before the first reset.
            _initTargetPosition = SmoothTarget.position;
            _initTargetRotation = SmoothTarget.rotation;
            _initPosition = UnityCamera.transform.position;
            _initRotation = UnityCamera.transform.rotation;
            _initDistance = Setting.Distance;
        }

        public override void OnEnable()
        {
            base.OnEnable();
            // The reset must come first so that the immediate update orbits from the restored
            // pose.
            ResetCamera();
            updateCameraMovement();
        }

        public void Start()
        {
            updateCameraMovement();
        }

        /// <summary>
        /// A distance of 0 or less (the default is -1) restores the distance captured in Awake. For
        /// example, with the target at (0, 0.3, 0) and distance 4, the camera lands at (0, 0.3,
        /// -4). The rotation stays at its initial value, and pitch and yaw are read back from it.
        /// Pitch keeps that read-back value until the first drag, because the clamp only runs while
        /// the button is held.
        /// </summary>
        public void ResetCamera(float distance = -1.0f)
        {
            SmoothTarget.position = _initTargetPosition;
            SmoothTarget.rotation = _initTargetRotation;
            UnityCamera.transform.position = _initPosition;
            UnityCamera.transform.rotation = _initRotation;
            Setting.Distance = distance > 0.0f ? distance : _initDistance;

            transform.position = new Vector3(0.0f, 0.0f, -Setting.Distance) + _initTargetPosition;
            Vector3 angles = transform.eulerAngles;
            _xRotate = angles.x;
            _yRotate = angles.y;
        }

        public void Update()
        {
            if (!JUtil.IsPointerOverUI())
                updateCameraMovement();
        }

        private void updateCameraMovement()
        {
            if (null == JInputSystem.Instance)
                return;

            Vector3 mouseMovement = JInputSystem.MouseMovement;
            Vector3 pos = JInputSystem.MousePosition;
            // With a 1920-wide screen, a pointer at x = 1200 is ignored under Left. The early
            // return also skips zooming and repositioning, so the camera does not follow a moving
            // target that frame.
            if ((TouchRange == eTouchRange.Left && pos.x > Screen.width / 2.0f) ||
                (TouchRange == eTouchRange.Right && pos.x < Screen.width / 2.0f))
            {
                return;
            }

            if (Input.GetMouseButton(0))
            {
                // Moving the mouse up lowers pitch. Each frame's movement is multiplied by the
                // speed, so the result depends on how far the mouse moved.
                _xRotate -= mouseMovement.y * Setting.RotateXSpeed;
                _yRotate += mouseMovement.x * Setting.RotateYSpeed;
                _xRotate = Mathf.Clamp(_xRotate, Setting.MinXRotate, Setting.MaxXRotate);
            }

            float scroll = JInputSystem.MouseScroll;
            // A positive scroll moves the camera closer. For example, a scroll of 1 at speed 0.2
            // takes distance 4 to 3.8, and the result is then clamped to the range 0.5 to 5.
            Setting.Distance -= scroll * Setting.ZoomSpeed;
            Setting.Distance = Mathf.Clamp(Setting.Distance, Setting.MinZoomLimit, Setting.MaxZoomLimit);

            Vector3 targetPosition = SmoothTarget.position;
            // Rotates the back offset (0, 0, -Distance) by pitch and yaw. For example, yaw 90 with
            // distance 4 places the camera at target + (-4, 0, 0).
            Vector3 position = Quaternion.Euler(_xRotate, _yRotate, 0.0f) * new Vector3(0.0f, 0.0f, -Setting.Distance) + targetPosition;
            transform.position = position;
            transform.LookAt(targetPosition);
        }
    }
}

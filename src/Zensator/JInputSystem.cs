using UnityEngine;

namespace Zensator
{
    /// <summary>
    /// Mouse state for the frame: position, movement since the last frame and scroll.
    /// </summary>
    public class JInputSystem : MonoBehaviour
    {
        public static JInputSystem Instance;

        public static Vector3 MouseMovement { get; private set; }
        public static Vector3 MousePosition => Input.mousePosition;
        public static float MouseScroll => Input.mouseScrollDelta.y;

        private Vector3 _lastMousePosition;

        public void Awake()
        {
            Instance = this;
            _lastMousePosition = Input.mousePosition;
        }

        public void Update()
        {
            MouseMovement = Input.mousePosition - _lastMousePosition;
            _lastMousePosition = Input.mousePosition;
        }
    }
}

/*
 * Shared helpers: sequential ids, removing a transform's children, a check for the pointer over
 * UI, ground-plane distance and a raycast from the main camera through a screen point.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Zensator
{
    public static class JUtil
    {
        private static long _lastUniqueId;

        public static long CreateUniqueId()
        {
            // Pre-increment, so ids start at 1 and rise by one per call.
            return ++_lastUniqueId;
        }

        public static void DestroyAllChildren(this Transform parent, bool immediate = false)
        {
            // Counts down from the last child, so that immediate destruction, which removes a
            // child at once, doesn't shift the indexes still to visit.
            for (int i = parent.childCount - 1; i >= 0; --i)
            {
                if (immediate)
                    Object.DestroyImmediate(parent.GetChild(i).gameObject);
                else
                    Object.Destroy(parent.GetChild(i).gameObject);
            }
        }

        public static bool IsPointerOverUI()
        {
            return null != EventSystem.current && EventSystem.current.IsPointerOverGameObject();
        }

        /// <summary>
        /// Distance on the ground plane; heights are ignored.
        /// </summary>
        public static float Distance2d(Vector3 a, Vector3 b)
        {
            // From (0, 5, 0) to (3, 0, 4) this gives 5.
            return Vector3.Distance(new Vector3(a.x, 0, a.z), new Vector3(b.x, 0, b.z));
        }

        public static bool RaycastScreen(Vector3 screenPos, out RaycastHit hitInfo, int layerMask)
        {
            return Physics.Raycast(Camera.main.ScreenPointToRay(screenPos), out hitInfo, float.PositiveInfinity, layerMask);
        }
    }
}

using UnityEngine;

namespace Zensator
{
    /// <summary>
    /// Base of the items that JWindow_base's list helpers add, find and remove.
    /// </summary>
    public class JListItem_base : MonoBehaviour
    {
    }
}

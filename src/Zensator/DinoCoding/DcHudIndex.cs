/*
 * Holds a reference to one HUD text label for an index.
 */
using UI = UnityEngine.UI;
using UnityEngine;

namespace Zensator.DinoCoding
{
    public class DcHudIndex : MonoBehaviour
    {
        public UI.Text IndexText;
    }

}

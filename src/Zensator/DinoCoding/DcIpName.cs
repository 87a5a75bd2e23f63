/*
 * Renames its object to "InputField" plus the shared DcBase.UniqueID counter, incremented first.
 */
using UnityEngine;

namespace Zensator.DinoCoding
{
    public  class DcIpName : MonoBehaviour
    {
        void Start()
        {
            DcBase.UniqueID++;
            this.gameObject.name = "InputField" + DcBase.UniqueID;
        }
        
    }
}

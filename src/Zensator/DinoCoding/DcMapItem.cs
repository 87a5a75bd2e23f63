/*
 * Map pickup unit: each of its three handlers adds 10 to the shared score, writes a log line and
 * destroys the item's game object, and only OnPickup also counts one collected meat item.
 */
using UnityEngine;

namespace Zensator.DinoCoding
{
    public class DcMapItem : DcMapUnit
    {
        public eItemType itemType;

        public override eMapUnitType UnitType => eMapUnitType.Item;

        /// <summary>
        /// Fixed at 10000, and IsLive below is always true.
        /// </summary>
        public override float HP => 1e4f;

        public override bool IsLive => true;

        public void OnPickup(DcMainAvatar player)
        {
            DcNetDataCenter.Score += 10;
            DcNetDataCenter.GameItemCount_Meat++;
            Debug.Log("OnPickup:");
            Destroy(gameObject);
        }

        public void OnRescueEgg(DcMainAvatar player)
        {
            DcNetDataCenter.Score += 10;
            Debug.Log("Rescue:");
            Destroy(gameObject);
        }

        public void OnDestroyEgg(DcMainAvatar player)
        {
            DcNetDataCenter.Score += 10;
            Debug.Log("Destroy:");
            Destroy(gameObject);
        }
    }
}

/*
 * Drives the player's avatar during a level. Each frame it checks the tile under it for lethal
 * types, then sweeps a sphere the size of its capsule collider to pick up meat and, depending on
 * ActionState, rescue or destroy eggs. The static Instance is set in OnEnable, and DcStageGameMap
 * reads it through its MainAvatar property to start a level and set the initial facing. Death is
 * signalled by setting ActionState to Die; DcStageGameMap.Update watches for that, stops the block
 * program and opens the retry popup.
 */
using UnityEngine;

namespace Zensator.DinoCoding
{
    public class DcMainAvatar : DcAvatar, I_BE2_TargetObject
    {
        /// <summary>
        /// Set in OnEnable, so it points to whichever main avatar was enabled last.
        /// </summary>
        public static DcMainAvatar Instance;
        private eMoveDirection _moveDirection;

        public override eMapUnitType UnitType => eMapUnitType.MainAvatar;

        private Vector3 _nextTilePosition;

        public Transform Transform => transform;

        public int CodingBlockCount;

        public override void OnEnable()
        {
            // Cleared before base.OnEnable and again in OnStartGameLevel, so both an enable and a
            // level start begin with zero counted blocks.
            CodingBlockCount = 0;
            base.OnEnable();

            // The protected avatar state and the shared State.ActionState are separate fields, so
            // both are reset here.
            _avatarState = eAvatarState.Idle;
            ActionState = eAvatarState.Idle;

            Instance = this;
        }

        public override void OnStartGameLevel(Vector3 initTilePos)
        {
            base.OnStartGameLevel(initTilePos);

            _nextTilePosition = initTilePos;

            CodingBlockCount = 0;

            ActionState = eAvatarState.Idle;
        }
        /// <summary>
        /// Turns the start tile's direction into a yaw about Y: Up and None face 0 degrees, Right
        /// 90, Left -90 and Down 180.
        /// </summary>
        public void SetInitDirection(eMoveDirection direction)
        {
            _moveDirection = direction;

            switch (_moveDirection) 
            {
                case eMoveDirection.None:
                    transform.rotation = Quaternion.Euler(0, 0, 0);
                    break;
                case eMoveDirection.Left:
                    transform.rotation = Quaternion.Euler(0, -90, 0);
                    break;
                case eMoveDirection.Right:
                    transform.rotation = Quaternion.Euler(0, 90, 0);
                    break;
                case eMoveDirection.Up:
                    transform.rotation = Quaternion.Euler(0, 0, 0);
                    break;
                case eMoveDirection.Down:
                    transform.rotation = Quaternion.Euler(0, 180, 0);
                    break;
                default:
                    break;
            }
  
        }

        public override void Update()
        {
            base.Update();

            // updateMovement may set ActionState to Die; the two overlap sweeps still run
            // afterwards, each doing its own OverlapSphere.
            updateMovement();
            collisionDetectAll();
            DetectEggAll();
        }

        protected override void OnDie()
        {
            base.OnDie();
        }

        private void collisionDetectAll()
        {
            // Casts MainCollider to CapsuleCollider and uses its radius around its transform
            // position; layer mask -1 covers every layer and triggers are included, so
            // trigger-only items are found.
            var collider = MainCollider as CapsuleCollider;
            var result = Physics.OverlapSphere(collider.transform.position, collider.radius, -1, QueryTriggerInteraction.Collide);

            foreach (var col in result)
            {
                // The hit collider may belong to a child of the item, so the lookup walks up the
                // hierarchy; only Meat is acted on here.
                var mapItem = col.transform.GetComponentInParent<DcMapItem>();
                if (mapItem != null)
                {
                    switch (mapItem.itemType)
                    {
                        case eItemType.Meat:
                            PickupItem(mapItem);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        private void DetectEggAll()
        {
            var collider = MainCollider as CapsuleCollider;
            var result = Physics.OverlapSphere(collider.transform.position, collider.radius, -1, QueryTriggerInteraction.Collide);

            foreach (var col in result)
            {
                // Rescue and Destroy cannot both hold, so at most one branch runs per collider; in
                // any other state no egg is touched.
                if (ActionState == eAvatarState.Rescue)
                {
                    var mapItem = col.transform.GetComponentInParent<DcMapItem>();
                    if (mapItem != null)
                    {
                        switch (mapItem.itemType)
                        {
                            case eItemType.Egg_Rescue:
                                RescueEgg(mapItem);
                                break;
                            default:
                                break;
                        }
                    }
                }
                if (ActionState == eAvatarState.Destroy)
                {
                    var mapItem = col.transform.GetComponentInParent<DcMapItem>();
                    if (mapItem != null)
                    {
                        switch (mapItem.itemType)
                        {
                            case eItemType.Egg_Destroy:
                                DestroyEgg(mapItem);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }

        public void OnCollisionAvatar(DcMonster aiAvatar)
        {

        }

        public void OnCollisionMapObject(DcMapObject mapObject)
        {

        }

        public void PickupItem(DcMapItem item)
        {
            item.OnPickup(this);
        }
        public void RescueEgg(DcMapItem item)
        {
            item.OnRescueEgg(this);
        }
        public void DestroyEgg(DcMapItem item)
        {
            item.OnDestroyEgg(this);
        }

        private void updateMovement()
        {
            // Tile checks run only while the game is Playing, so standing on a lethal tile during
            // Pause does nothing.
            if (DcNetDataCenter.GameState != eGameState.Playing)
                return;

            // GetTileMapByWorldPosition returns null when the index falls outside the grid, so
            // such positions are ignored.
            if (DcStageGameMap.Instance.GetTileMapByWorldPosition(transform.position) != null)
            {
                // Block and these monster tiles kill on contact; Monster_Cant_Start is not in the
                // list and does not.
                if (DcStageGameMap.Instance.GetTileMapByWorldPosition(transform.position).TileType == eTileMapType.Block||
                    DcStageGameMap.Instance.GetTileMapByWorldPosition(transform.position).TileType  == eTileMapType.Monster_Rex ||
                    DcStageGameMap.Instance.GetTileMapByWorldPosition(transform.position).TileType == eTileMapType.Monster_Scal ||
                    DcStageGameMap.Instance.GetTileMapByWorldPosition(transform.position).TileType == eTileMapType.Monster_Scal_Front ||
                    DcStageGameMap.Instance.GetTileMapByWorldPosition(transform.position).TileType == eTileMapType.Monster_Cant_End)
                {   
                        ActionState = eAvatarState.Die;
                }
                else if (DcStageGameMap.Instance.GetTileMapByWorldPosition(transform.position).TileType == eTileMapType.Fire)
                {
                    // Fire kills unless the avatar is in the Jump state, so a jump can cross a
                    // fire tile.
                    if(ActionState != eAvatarState.Jump)
                        ActionState = eAvatarState.Die;
                }
            } 
        }

        /// <summary>
        /// Tests layer 0 of the Animator and returns whether the current state matches the given
        /// name.
        /// </summary>
        public bool GetCurrentAnimationName(string name)
        {
            return Animator.GetCurrentAnimatorStateInfo(0).IsName(name);
        } 
    }
}

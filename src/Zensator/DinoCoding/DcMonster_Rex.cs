/*
 * MonsterHitByPlayer runs before AttackPlayer each frame, so a player attack on the attack tile
 * destroys Rex before it can strike in that frame. The strike waits for the attack animation state
 * to play for its full length before it sets the player to Die.
 */
using UnityEngine;
using DG.Tweening;

namespace Zensator.DinoCoding
{
    /// <summary>
    /// A stationary monster that arms when the player steps onto its attack tile, then kills the
    /// player if they are still there three coding blocks later; otherwise it disarms.
    /// </summary>
    public class DcMonster_Rex : DcMonster
    {
        /// <summary>
        /// The player's CodingBlockCount at the moment Rex arms; the strike is measured against
        /// this snapshot, e.g. armed at 5 and checked at 8.
        /// </summary>
        int currCodingBlockCount;
        bool attackready = false;
        bool anistart = false;
        float anitimer;
        float animationendtime;
        public override void Update()
        {
            base.Update();

            MonsterHitByPlayer();

            AttackPlayer();
        }

        public void AttackPlayer()
        {
            DcMainAvatar player = DcMainAvatar.Instance;

            if (!attackready)
            {
                if (player.CurrentTileMap == AttackTile)
                {
                    currCodingBlockCount = player.CodingBlockCount;
                    attackready = true;
                }
            }

            if (attackready)
            {
                // Checked for exactly three blocks after the snapshot, e.g. a snapshot of 5
                // triggers when the count reaches 8.
                if (player.CodingBlockCount - currCodingBlockCount == 3)
                {
                    if (!anistart)
                    {
                        if (player.CurrentTileMap == AttackTile)
                        {
                            Animator.SetTrigger("Attack");
                            anistart = true;
                        }
                        else
                        {
                            // The player has left the tile by then, so Rex disarms and can rearm
                            // on a later visit.
                            attackready = false;
                        }
                    }
                }
            }

            if (anistart)
            {
                if (Animator.GetCurrentAnimatorStateInfo(0).IsName("Monster_Attack"))
                {
                    // The length is read once the attack state is playing.
                    animationendtime = Animator.GetCurrentAnimatorStateInfo(0).length;
                    if (anitimer < animationendtime)
                    {
                        // Clamped so the timer never exceeds the animation length; once it reaches
                        // the length, the else branch runs on the next frame.
                        anitimer = Mathf.Min(anitimer + Time.deltaTime, animationendtime);
                    }
                    else
                    {
                        Animator.SetTrigger("Idle");
                        player.ActionState = eAvatarState.Die;
                        anistart = false;
                        attackready = false;
                    }
                }
            }
        }


        public void MonsterHitByPlayer()
        {
            DcMainAvatar player = DcMainAvatar.Instance;

            if (player.ActionState == eAvatarState.Attack)
            {
                if (player.CurrentTileMap == AttackTile)
                {
                    // Resets the tile under Rex to Road before destroying it, so that tile reads
                    // as Road once Rex is gone.
                    DcStageGameMap.Instance.GetTileMapByWorldPosition(transform.position).TileType = eTileMapType.Road;
                    Destroy(this.gameObject);
                }
            }
        }
    }
}

/*
 * Scal arms as soon as the player stands on its attack tile and, from then on, sets the Attack
 * trigger every frame. Once the Attack state has played for its length, the player is set to Die.
 * RotatetoPlayer makes Scal face the player while the attack sequence runs.
 */
using UnityEngine;
using DG.Tweening;

namespace Zensator.DinoCoding
{
    public class DcMonster_Scal : DcMonster
    {
        bool attackready = false;
        bool anistart = false;
        bool attackani = false;
        float anitimer;
        float animationendtime;
        Quaternion targetRotation;
        Quaternion initRotation;
        public override void Update()
        {
            base.Update();

            AttackPlayer();

            RotatetoPlayer();
        }

        public void AttackPlayer()
        {
            DcMainAvatar player = DcMainAvatar.Instance;

            if (!attackready)
            {
                if (player.CurrentTileMap == AttackTile)
                {
                    attackready = true;
                }
            }

            if (attackready)
            {
                Animator.SetTrigger("Attack");
                anistart = true;
                // Read again on every armed frame, so it holds the length of whatever state is
                // current at that moment.
                animationendtime = Animator.GetCurrentAnimatorStateInfo(0).length;
            }

            if (anistart)
            {
                // The timer only advances in frames where the Attack state is current.
                attackani = Animator.GetCurrentAnimatorStateInfo(0).IsName("Attack");
                if (attackani)
                {
                    if (anitimer < animationendtime)
                    {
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

        public void RotatetoPlayer()
        {
            DcMainAvatar player = DcMainAvatar.Instance;

            if (!anistart)
            {
                initRotation = transform.rotation;
            }
            else
            {
                // Turns to face the player every frame while anistart is set.
                transform.LookAt(player.Transform);
            }
        }
    }
}

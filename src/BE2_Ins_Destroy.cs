/*
 * Runs the same timed sequence as the attack block and reuses the Attack trigger and clip. It sets
 * ActionState to Destroy once half of the 1.5 s has been counted. The call after the timer is full
 * resets the state, sets the Move trigger, counts the block and runs the next instruction.
 */
using DG.Tweening;
using UnityEngine;
using Zensator.DinoCoding;
using static UnityEngine.GraphicsBuffer;

// Second Instruction
// Destroy
public class BE2_Ins_Destroy : BE2_InstructionBase, I_BE2_Instruction
{
    private float _timer;
    private float animationendtime;
    /// <summary>
    /// Set back to true in the end branch, so the next run of this block fires the trigger again.
    /// </summary>
    private bool _firstPlay = true;         //애니메이션 실행 한 번 제어용
    public bool ExecuteInUpdate { get { return true; } }

    public void Function()
    {
        Block.SetShadowActive(true);
        if (DcNetDataCenter.GameState == eGameState.Playing)
        {
            #region Animation - Replay(Stop X)
            if (_firstPlay)
            {
                _firstPlay = false;
                _timer = 0;
                // 애니메이터 실행하기
                DcMainAvatar.Instance.Animator.SetTrigger("Attack");
                // 끝나는 시간 지정
                animationendtime = 1.5f;   
            }
            #endregion

            #region Attack

            // The timer stands still until the animator reaches Faki_A_Attack02, so the 1.5 s
            // starts at the clip, not at the trigger.
            if (_timer < animationendtime)
            {
                // 앤실행시간 계산해서 넘기기
                if (DcMainAvatar.Instance.Animator.GetCurrentAnimatorStateInfo(0).IsName("Faki_A_Attack02"))
                    _timer = Mathf.Min(_timer + Time.deltaTime, animationendtime);

                if (_timer >= animationendtime / 2)
                {
                    //알 파괴
                    DcMainAvatar.Instance.ActionState = eAvatarState.Destroy;
                }
            }
            #endregion

            #region End
            else
            {
                Block.SetShadowActive(false);
                ExecuteNextInstruction();

                // 초기 변수로 만들기
                _timer = 0;
                _firstPlay = true;

                // 다시 대기모드로
                DcMainAvatar.Instance.Animator.SetTrigger("Move");
                DcMainAvatar.Instance.ActionState = eAvatarState.Move;      //상태원복

                DcMainAvatar.Instance.CodingBlockCount++;
            }
            #endregion
        }
    }
}

/*
 * Plays the avatar's attack as a block that spans several calls. The first call fires the Attack
 * trigger, later calls fill a 1.5 s timer, and the call after the timer is full restores Move and
 * hands over to the next instruction. Outside the Playing state only the shadow is shown and the
 * timer pauses.
 */
using DG.Tweening;
using UnityEngine;
using Zensator.DinoCoding;
using static UnityEngine.GraphicsBuffer;

// Second Instruction
// Attack
public class BE2_Ins_Attack : BE2_InstructionBase, I_BE2_Instruction
{    
    private float _timer;
    private float animationendtime;

    public bool ExecuteInUpdate { get { return true; } }

    private bool _firstPlay = true;         //애니메이션 실행 한 번 제어용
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

            // Time counts only while animator layer 0 is in Faki_A_Attack02, and it is clamped to
            // exactly 1.5; at 60 fps that is about 90 counted frames.
            if (_timer < animationendtime)
            {
                // 앤실행시간 계산해서 넘기기
                if (DcMainAvatar.Instance.Animator.GetCurrentAnimatorStateInfo(0).IsName("Faki_A_Attack02"))
                    _timer = Mathf.Min(_timer + Time.deltaTime, animationendtime);

                // From 0.75 s on, ActionState is set to Attack on each call until the end branch
                // runs.
                if (_timer >= animationendtime/2)
                {
                    //몬스터 제거
                    DcMainAvatar.Instance.ActionState = eAvatarState.Attack;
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

                // 애니메이터 실행 준비
                DcMainAvatar.Instance.Animator.ResetTrigger("Attack");

                // 다시 대기모드로
                DcMainAvatar.Instance.Animator.SetTrigger("Move"); //Idle 애니메이션이 없음
                DcMainAvatar.Instance.ActionState = eAvatarState.Move;      //상태원복

                DcMainAvatar.Instance.CodingBlockCount++;
            }
            #endregion
        }
    }
}

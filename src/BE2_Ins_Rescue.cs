using DG.Tweening;
using UnityEngine;
using Zensator.DinoCoding;
using static UnityEngine.GraphicsBuffer;

// Second Instruction
// Rescue
public class BE2_Ins_Rescue : BE2_InstructionBase, I_BE2_Instruction
{    
    private float _timer;
    private float animationendtime;

    public bool ExecuteInUpdate { get { return true; } }

    private bool _firstPlay = true;         //애니메이션 실행 한 번 제어용
    /// <summary>
    /// Like the other action blocks, this runs only while the game state is Playing. It reuses the
    /// Attack trigger and clip.
    /// </summary>
    public void Function()
    {
        Block.SetShadowActive(true);
        if (DcNetDataCenter.GameState != eGameState.Playing)
            return;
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

        // The count waits for Faki_A_Attack02 to be playing. From 0.75 s the Rescue state is set
        // on every frame.
        if (_timer < animationendtime)
        {
                // 앤실행시간 계산해서 넘기기
                if (DcMainAvatar.Instance.Animator.GetCurrentAnimatorStateInfo(0).IsName("Faki_A_Attack02"))
                _timer = Mathf.Min(_timer + Time.deltaTime, animationendtime);
            // 몬스터 구출

                if (_timer >= animationendtime/2)
            {
                DcMainAvatar.Instance.ActionState = eAvatarState.Rescue;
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
            // Reset so the block can run again and fire the trigger anew.
            _firstPlay = true;

            // 다시 대기모드로
            DcMainAvatar.Instance.Animator.SetTrigger("Move"); //Idle 애니메이션이 없음
            DcMainAvatar.Instance.ActionState = eAvatarState.Move;      //상태원복

            DcMainAvatar.Instance.CodingBlockCount++;
    }
        #endregion
}
}

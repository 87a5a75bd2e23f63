/*
 * Waits one second as a block. The first call fires the Idle trigger, later calls add
 * Time.deltaTime to a clamped timer, and the call after it reaches 1 s counts the block and runs
 * the next instruction. While the game is not Playing nothing advances.
 */
using DG.Tweening;
using UnityEngine;
using Zensator.DinoCoding;
using static UnityEngine.GraphicsBuffer;

// Second Instruction
// Idle
public class BE2_Ins_Idle : BE2_InstructionBase, I_BE2_Instruction
{
    private bool _firstPlay = true;         //애니메이션 실행 한 번 제어용
    private float _timer;
    private float animationendtime;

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
                DcMainAvatar.Instance.Animator.SetTrigger("Idle");
                // 끝나는 시간 지정
                animationendtime = 1f;
            }
            #endregion
            #region Wait
            // Unlike the action blocks, this wait does not check the animator state, so counting
            // starts on the first call.
            if (_timer < animationendtime)
            {
                _timer = Mathf.Min(_timer + Time.deltaTime, animationendtime);
            }
            #endregion

            #region End
            else
            {
                Block.SetShadowActive(false);
                // 초기 변수로 만들기
                _timer = 0;
                _firstPlay = true;
                DcMainAvatar.Instance.CodingBlockCount++;
                ExecuteNextInstruction();
            }
            #endregion
        }
    }
}

/*
 * Jumps the avatar 2 units forward by moving its transform in code while the jump clip plays. The
 * first call records the start and target and fires the Jump trigger, later calls interpolate over
 * 0.65 s, and the call after that restores Move and runs the next instruction. Two helpers compute
 * a ballistic launch velocity and a point on a parabola.
 */
using DG.Tweening;
using System.Security.Cryptography;
using UnityEngine;
using Zensator.DinoCoding;
using static UnityEngine.GraphicsBuffer;

// Second Instruction
// Jump
public class BE2_Ins_Jump : BE2_InstructionBase, I_BE2_Instruction
{    
    private float _timer;
    private Vector3 _initialPosition;
    private Vector3 _moveTargetPosition;
    private float _moveDistance = 2.0f;
    private float animationendtime;

    public bool ExecuteInUpdate { get { return true; } }

    private bool _firstPlay = true;         //애니메이션 실행 한 번 제어용
    public void Function()
    {
        Block.SetShadowActive(true);
        DcMainAvatar Faki = DcMainAvatar.Instance;
        if (DcNetDataCenter.GameState == eGameState.Playing)
        {
            #region Animation - Replay(Stop X)
            if (_firstPlay)
            {
                _firstPlay = false;
                _timer = 0;
                _initialPosition = Faki.Transform.position;
                // Start and target are fixed once per run; for example, at (0,0,0) with forward
                // (0,0,1) the target is (0,0,2).
                _moveTargetPosition = _initialPosition + Faki.Transform.forward * _moveDistance;
                DcMainAvatar.Instance.ActionState = eAvatarState.Jump;
                DcMainAvatar.Instance.Animator.SetTrigger("Jump");
                animationendtime = 0.65f;
            }
            #endregion

            #region Jump

            if (_timer < animationendtime)
            {
                // Both the timer and the movement wait for Faki_A_Jump, so the avatar stays put
                // during the transition.
                if(DcMainAvatar.Instance.Animator.GetCurrentAnimatorStateInfo(0).IsName("Faki_A_Jump"))
                {
                    _timer = Mathf.Min(_timer + Time.deltaTime, animationendtime);

                    // Because the time is clamped, the fraction ends at exactly 1 and the last
                    // frame lands on the target; 0.325 s gives 0.5, which is (0,0,1).
                    float normalizedTime = _timer / animationendtime;
                    // 애니메이터를 쓰지 않고 직접 코드로 캐릭터 이동시키기
                    Faki.Transform.position = Vector3.Lerp(_initialPosition, _moveTargetPosition, normalizedTime);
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
                DcMainAvatar.Instance.Animator.ResetTrigger("Jump");

                // 다시 대기모드로
                DcMainAvatar.Instance.Animator.SetTrigger("Move"); //Idle 애니메이션이 없음
                DcMainAvatar.Instance.ActionState = eAvatarState.Move;      //상태원복

                DcMainAvatar.Instance.CodingBlockCount++;
            }
            #endregion
        }
    }
    #region 포물선 계산
    /// <summary>
    /// Finds the velocity that reaches the target in timeToTarget under Physics.gravity: horizontal
    /// speed is xz/t and vertical speed is y/t + ½gt. For example, y 0, xz 2, t 1 and g 9.81 give 2
    /// and 4.905; t must be nonzero.
    /// </summary>
    private Vector3 calculateBestThrowSpeed(Vector3 origin, Vector3 target, float timeToTarget) {
        // calculate vectors
        Vector3 toTarget = target - origin;
        Vector3 toTargetXZ = toTarget;
        toTargetXZ.y = 0;

        // calculate xz and y
        float y = toTarget.y;
        float xz = toTargetXZ.magnitude;
        float t = timeToTarget;

        float v_y = y / t + 0.5f * Physics.gravity.magnitude * t;
        float v_xz = xz / t;

        Vector3 result = toTargetXZ.normalized *v_xz;
        result.y = v_y;

        return result;
    }

    Vector3 Jump_parabola(Vector3 origin, Vector3 target, float height, float time)
    {
        // f rises from 0 at x 0 to height at x 0.5 and falls back to 0 at x 1; with height 1 and
        // time 0.5, the point sits 1 above the straight line between the ends.
        System.Func<float, float> f = x => -4 * height * x * x + 4 * height * x;

        var mid = Vector3.Lerp(origin, target, time);

        return new Vector3(mid.x, f(time) + Mathf.Lerp(origin.y, target.y, time), mid.z);        
    }
    #endregion
}

/*
 * Makes a spacecraft target shoot, skips any other kind of target, and then runs the next
 * instruction in the same call without waiting.
 */
using UnityEngine;
using DG.Tweening;
using Zensator.DinoCoding;

public class BE2_Ins_SpacecraftShoot : BE2_InstructionBase, I_BE2_Instruction
{
    public void Function()
    {   
        if (TargetObject is BE2_TargetObjectSpacecraft3D) //인스턴스 넣을 때 캐스팅 필요
        {
            (TargetObject as BE2_TargetObjectSpacecraft3D).Shoot();
        }
        ExecuteNextInstruction();
    }
}

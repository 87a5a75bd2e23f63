/*
 * Returns "true" or "false" for whether the map tile one forward vector ahead of the avatar's
 * position is Monster_Rex; for example, at (1,0,1) facing (1,0,0) it checks (2,0,1).
 */
using UnityEngine;
using Zensator.DinoCoding;

public class BE2_Var_Rex : BE2_InstructionBase ,I_BE2_Instruction
{    
    private Vector3 TargetPosition;

    public string Operation()
    {
        DcMainAvatar Faki = DcMainAvatar.Instance;
        TargetPosition = Faki.Transform.position + Faki.Transform.forward;
        if (DcStageGameMap.Instance.GetTileMapByWorldPosition(TargetPosition).TileType == eTileMapType.Monster_Rex)
        {
            return "true";
        }
        else
        {
            return "false";
        }
    }
}

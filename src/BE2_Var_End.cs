/*
 * Returns "true" or "false" for whether the tile under the avatar's own position, not the tile
 * ahead of it, is an End tile.
 */
using UnityEngine;
using Zensator.DinoCoding;

public class BE2_Var_End : BE2_InstructionBase, I_BE2_Instruction
{    
    private Vector3 TargetPosition;
    public string Operation()
    {
        DcMainAvatar Faki = DcMainAvatar.Instance;
        TargetPosition = Faki.Transform.position;

        if (DcStageGameMap.Instance.GetTileMapByWorldPosition(TargetPosition).TileType == eTileMapType.End)
        {
            return "true";
        }
        else
        {
            return "false";
        }
    }
}

/*
 * Returns the displayed Text content, unparsed, as the block's value.
 */
using UnityEngine;
using UnityEngine.UI;

public class BE2_Var_Number : BE2_InstructionBase, I_BE2_Instruction
{
    public Text Number;

    public string Operation()
    {
        return Number.text;
    }
}

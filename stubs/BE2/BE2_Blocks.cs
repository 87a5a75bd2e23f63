// Stand-in for the block engine (no block engine here): the block component and the instruction base.
using UnityEngine;

// On every block object. A block without an instruction component is a start block
// ("when play is pressed"); its direct child blocks are its program.
public class BE2_Block : MonoBehaviour, I_BE2_Block
{
    public bool ShadowActive;

    public void SetShadowActive(bool active)
    {
        ShadowActive = active;
    }
}

// Defaults for the interface members a block does not declare (the blocks hide these, so the
// engine always calls them through I_BE2_Instruction).
public class BE2_InstructionBase : MonoBehaviour, I_BE2_Instruction
{
    public bool ExecuteInUpdate => false;

    public void Function()
    {
        ExecuteNextInstruction();
    }

    public string Operation()
    {
        return "";
    }

    public I_BE2_Block Block => GetComponent<BE2_Block>();

    public I_BE2_TargetObject TargetObject
    {
        get
        {
            BE2_ProgrammingEnv env = GetComponentInParent<BE2_ProgrammingEnv>();
            return env != null ? env.TargetObject : null;
        }
    }

    // Moves this block's program on to its next block.
    public void ExecuteNextInstruction()
    {
        if (BE2_ExecutionManager.instance != null)
            BE2_ExecutionManager.instance.Next(this);
    }
}

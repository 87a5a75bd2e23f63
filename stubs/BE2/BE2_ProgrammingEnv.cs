// Stand-in for the block engine (no block engine here): the program area and its target.
using System.Collections.Generic;
using UnityEngine;

public class BE2_ProgrammingEnv : MonoBehaviour
{
    // Enabled environments, read by the execution manager.
    internal static readonly List<BE2_ProgrammingEnv> All = new List<BE2_ProgrammingEnv>();

    // The object holding the I_BE2_TargetObject the blocks act on.
    public GameObject TargetObjectRoot;

    // Start block -> its instruction blocks in child order (from the last UpdateBlocksList).
    internal readonly Dictionary<BE2_Block, List<BE2_InstructionBase>> Programs = new Dictionary<BE2_Block, List<BE2_InstructionBase>>();

    public I_BE2_TargetObject TargetObject => TargetObjectRoot != null ? TargetObjectRoot.GetComponent<I_BE2_TargetObject>() : null;

    private void OnEnable()
    {
        All.Add(this);
    }

    private void OnDisable()
    {
        All.Remove(this);
    }

    public void ClearBlocks()
    {
        foreach (BE2_Block block in GetComponentsInChildren<BE2_Block>(true))
        {
            if (block != null)
                Destroy(block.gameObject);
        }
        Programs.Clear();
    }

    public void UpdateBlocksList()
    {
        Programs.Clear();
        foreach (BE2_Block start in GetComponentsInChildren<BE2_Block>())
        {
            if (start.GetComponent<BE2_InstructionBase>() != null)
                continue;
            List<BE2_InstructionBase> blocks = new List<BE2_InstructionBase>();
            for (int i = 0; i < start.transform.childCount; i++)
            {
                GameObject child = start.transform.GetChild(i).gameObject;
                BE2_InstructionBase instruction = child.GetComponent<BE2_InstructionBase>();
                if (child.GetComponent<BE2_Block>() != null && instruction != null)
                    blocks.Add(instruction);
            }
            Programs[start] = blocks;
        }
    }
}

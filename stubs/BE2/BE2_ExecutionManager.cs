// Stand-in for the block engine (no block engine here): runs the programs block by block, frame by frame.
using System.Collections.Generic;
using UnityEngine;

public class BE2_ExecutionManager : MonoBehaviour
{
    public static BE2_ExecutionManager instance;

    private sealed class Program
    {
        public BE2_Block Start;
        public List<BE2_InstructionBase> Blocks;
        public int Index;
        public bool Running;
        public bool Advanced;
    }

    private readonly List<Program> _programs = new List<Program>();

    private void Awake()
    {
        instance = this;
    }

    // Re-reads every environment; a program keeps its run state while its start block lives.
    public void UpdateBlocksStackList()
    {
        List<Program> old = new List<Program>(_programs);
        _programs.Clear();
        foreach (BE2_ProgrammingEnv env in BE2_ProgrammingEnv.All.ToArray())
        {
            env.UpdateBlocksList();
            foreach (KeyValuePair<BE2_Block, List<BE2_InstructionBase>> pair in env.Programs)
            {
                Program program = old.Find(p => p.Start == pair.Key) ?? new Program { Start = pair.Key };
                program.Blocks = pair.Value;
                _programs.Add(program);
            }
        }
    }

    // Starts every program with blocks from its first block; a running one goes on where it is.
    public void Play()
    {
        UpdateBlocksStackList();
        BE2_EventsManager.TriggerEvent(BE2EventTypes.OnPlay);
        foreach (Program program in _programs)
        {
            if (!program.Running && program.Blocks.Count > 0)
            {
                program.Index = 0;
                program.Running = true;
            }
        }
    }

    public void Stop()
    {
        foreach (Program program in _programs)
        {
            if (program.Running && program.Index < program.Blocks.Count && program.Blocks[program.Index] != null)
            {
                I_BE2_Block current = program.Blocks[program.Index].Block;
                if (current != null)
                    current.SetShadowActive(false);
            }
            program.Running = false;
            program.Index = 0;
        }
    }

    public bool IsPlaying()
    {
        return _programs.Exists(p => p.Running);
    }

    internal void Next(BE2_InstructionBase block)
    {
        foreach (Program program in _programs)
        {
            if (program.Running && program.Index < program.Blocks.Count && program.Blocks[program.Index] == block)
            {
                program.Index++;
                program.Advanced = true;
                program.Running = program.Index < program.Blocks.Count;
                return;
            }
        }
    }

    // A block in update mode gets Function() every frame until it moves on (the next block starts
    // next frame); other blocks run once and the next one follows in the same frame.
    private void Update()
    {
        foreach (Program program in _programs.ToArray())
        {
            while (program.Running)
            {
                BE2_InstructionBase block = program.Index < program.Blocks.Count ? program.Blocks[program.Index] : null;
                if (block == null)
                {
                    program.Running = false;
                    break;
                }
                I_BE2_Instruction instruction = block;
                program.Advanced = false;
                instruction.Function();
                if (!program.Advanced || instruction.ExecuteInUpdate)
                    break;
            }
        }
    }
}

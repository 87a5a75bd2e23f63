// Stand-in for the block engine (no block engine here): its interfaces, play events and namespaces.
using System.Collections.Generic;
using UnityEngine;

namespace BlockEngine { }
namespace BE2_ModUML { }

// A block's behaviour: run by the execution manager, or read as a value (condition/number blocks).
public interface I_BE2_Instruction
{
    bool ExecuteInUpdate { get; }
    void Function();
    string Operation();
}

// The block object itself: its shadow is the highlight while it runs.
public interface I_BE2_Block
{
    void SetShadowActive(bool active);
}

// The object a programming environment's blocks act on.
public interface I_BE2_TargetObject
{
}

public enum BE2EventTypes
{
    OnPlay,
}

// Engine-wide events by type.
public static class BE2_EventsManager
{
    private static readonly Dictionary<BE2EventTypes, System.Action> _events = new Dictionary<BE2EventTypes, System.Action>();

    public static void StartListening(BE2EventTypes eventType, System.Action listener)
    {
        _events.TryGetValue(eventType, out System.Action current);
        _events[eventType] = current + listener;
    }

    public static void StopListening(BE2EventTypes eventType, System.Action listener)
    {
        if (_events.TryGetValue(eventType, out System.Action current))
            _events[eventType] = current - listener;
    }

    public static void TriggerEvent(BE2EventTypes eventType)
    {
        if (_events.TryGetValue(eventType, out System.Action current) && current != null)
            current();
    }
}

// Stand-in for the Unity engine (no Unity here): animator state machines driven by triggers, read from text controllers.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    // A text controller, one transition a line: `Trigger -> State seconds` (seconds optional, 1 by default).
    // A line without a trigger (`-> State seconds`) only declares a state. The first line's state is the
    // entry state. `#` starts a comment; blank lines are ignored. Any trigger leads from any state.
    public class RuntimeAnimatorController : Object
    {
        private readonly Dictionary<string, string> _transitions = new Dictionary<string, string>();
        private readonly Dictionary<string, float> _lengths = new Dictionary<string, float>();

        internal string EntryState { get; private set; }

        internal bool TryGetTarget(string trigger, out string state) => _transitions.TryGetValue(trigger, out state);

        internal float LengthOf(string state) => _lengths.TryGetValue(state, out float length) ? length : 1f;

        internal static RuntimeAnimatorController Parse(string name, string text)
        {
            var controller = new RuntimeAnimatorController();
            controller.name = name;
            string[] lines = text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                int hash = line.IndexOf('#');
                if (hash >= 0)
                {
                    line = line.Substring(0, hash);
                }
                line = line.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                int arrow = line.IndexOf("->", StringComparison.Ordinal);
                string[] right = arrow < 0 ? Array.Empty<string>()
                    : line.Substring(arrow + 2).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (right.Length == 0 || right.Length > 2)
                {
                    throw new FormatException($"{name}.controller line {i + 1}: expected 'Trigger -> State seconds': {lines[i].Trim()}");
                }
                string trigger = line.Substring(0, arrow).Trim();
                string state = right[0];
                float length = 1f;
                if (right.Length == 2 && !float.TryParse(right[1], NumberStyles.Float, CultureInfo.InvariantCulture, out length))
                {
                    throw new FormatException($"{name}.controller line {i + 1}: bad seconds '{right[1]}'");
                }
                controller._lengths[state] = length;
                controller.EntryState ??= state;
                if (trigger.Length > 0)
                {
                    controller._transitions.TryAdd(trigger, state);
                }
            }
            return controller;
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string _name;

        internal AnimatorStateInfo(string name, float length)
        {
            _name = name;
            this.length = length;
        }

        // Seconds.
        public float length { get; }

        // The state's name, or its path on the base layer.
        public bool IsName(string name) => _name != null && (name == _name || name == "Base Layer." + _name);
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;

        private readonly List<string> _triggers = new List<string>();
        private RuntimeAnimatorController _stateOf;
        private string _state;
        private float _length;

        // Starts in the entry state of the controller it has (again when the controller is swapped).
        private void EnsureState()
        {
            if (_stateOf != runtimeAnimatorController)
            {
                _stateOf = runtimeAnimatorController;
                _state = runtimeAnimatorController != null ? runtimeAnimatorController.EntryState : null;
                _length = _state != null ? runtimeAnimatorController.LengthOf(_state) : 0f;
            }
        }

        public void SetTrigger(string name)
        {
            if (!_triggers.Contains(name))
            {
                _triggers.Add(name);
            }
        }

        public void ResetTrigger(string name)
        {
            _triggers.Remove(name);
        }

        // Enters a state at once.
        public void Play(string stateName)
        {
            EnsureState();
            _state = stateName;
            _length = runtimeAnimatorController != null ? runtimeAnimatorController.LengthOf(stateName) : 1f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            EnsureState();
            return new AnimatorStateInfo(_state, _length);
        }

        // Set triggers in the order set; each one that names a transition moves the state and is used up,
        // the others stay set.
        private void ApplyTriggers()
        {
            EnsureState();
            if (runtimeAnimatorController == null)
            {
                return;
            }
            foreach (string trigger in _triggers.ToArray())
            {
                if (runtimeAnimatorController.TryGetTarget(trigger, out string state))
                {
                    _state = state;
                    _length = runtimeAnimatorController.LengthOf(state);
                    _triggers.Remove(trigger);
                }
            }
        }

        // Called by the frame loop after the frame's updates.
        internal static void ProcessAll()
        {
            foreach (Animator animator in FindObjectsOfType<Animator>())
            {
                if (animator.isActiveAndEnabled)
                {
                    animator.ApplyTriggers();
                }
            }
        }
    }
}

// Stand-in for the Unity engine (no Unity here): components, behaviours, scripts (MonoBehaviour) and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // Lifecycle messages (Awake, OnEnable, Start, Update, OnDisable, OnDestroy) are found by name on the
    // most derived class, public or not, and sent by the engine; no base class declares them.
    public class Component : Object
    {
        internal GameObject _gameObject;
        internal bool _awoken;
        internal bool _started;
        internal bool _live; // OnEnable sent, OnDisable not yet

        public GameObject gameObject => _gameObject;

        public Transform transform => _gameObject.transform;

        public override string name { get => _gameObject.name; set => _gameObject.name = value; }

        internal virtual bool IsEnabled => true;

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        public Component GetComponent(Type type) => _gameObject.GetComponent(type);

        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();

        // Brings Awake/OnEnable/OnDisable in line with the object's state (scene objects only).
        internal void UpdateState()
        {
            GameObject go = _gameObject;
            if (_destroyed || !go._inScene || go._destroying)
                return;
            if (!_awoken && go.activeInHierarchy)
            {
                _awoken = true;
                Engine.Send(this, "Awake");
            }
            bool live = !_destroyed && !go._destroying && go.activeInHierarchy && IsEnabled;
            if (live && !_live)
            {
                _live = true;
                Engine.Send(this, "OnEnable");
            }
            else if (!live)
                SendDisable();
        }

        internal void SendDisable()
        {
            if (_live)
            {
                _live = false;
                Engine.Send(this, "OnDisable");
            }
        }

        internal void SendDestroy()
        {
            if (_awoken)
                Engine.Send(this, "OnDestroy");
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                _enabled = value;
                UpdateState();
            }
        }

        public bool isActiveAndEnabled => _live;

        internal override bool IsEnabled => _enabled;
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs the routine at once up to its first yield.
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        // The method (public or not, none or one parameter) is found by name.
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            MethodInfo method = Engine.FindMethod(GetType(), methodName, 1);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = method.GetParameters().Length == 1 ? new[] { value } : null;
            return StartCoroutine((IEnumerator)method.Invoke(this, args));
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.Done = true;
        }

        // Calls the parameterless method (public or not) after the given scaled seconds.
        public void Invoke(string methodName, float time)
        {
            MethodInfo method = Engine.FindMethod(GetType(), methodName, 0);
            if (method == null)
            {
                Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            Engine.AddTimer(time, this, () => method.Invoke(this, null));
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds) => Seconds = seconds;
    }

    // A coroutine yielding an operation waits until it is done.
    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone => true;
    }

    // A running coroutine: a stack of routines (a yielded IEnumerator runs nested) and what it waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal bool Done;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _wait;
        private float _until;
        private int _frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            _stack.Push(routine);
        }

        // Never in the frame it yielded; then as its yield instruction says.
        internal bool Ready => !Done && Time.frameCount >= _frame && _wait switch
        {
            WaitForSeconds _ => Time.time >= _until,
            Coroutine other => other.Done,
            AsyncOperation operation => operation.isDone,
            _ => true,
        };

        internal void Advance()
        {
            while (!Done)
            {
                IEnumerator top = _stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.LogException(e);
                    Done = true;
                    return;
                }
                if (!more)
                {
                    _stack.Pop();
                    Done |= _stack.Count == 0;
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                _wait = top.Current;
                _frame = Time.frameCount + 1;
                if (_wait is WaitForSeconds wait)
                    _until = Time.time + wait.Seconds;
                return;
            }
        }
    }
}

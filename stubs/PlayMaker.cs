// Stands in for the PlayMaker visual state machine asset. A plain stand-in written for this project from
// its callers: named variables, states with Enter / EveryFrame actions, and event transitions.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class NamedVariable
    {
        public string Name;
        public NamedVariable(string name) { Name = name; }
    }
    public class FsmFloat : NamedVariable { public float Value; public FsmFloat(string name) : base(name) { } }
    public class FsmInt : NamedVariable { public int Value; public FsmInt(string name) : base(name) { } }
    public class FsmBool : NamedVariable { public bool Value; public FsmBool(string name) : base(name) { } }
    public class FsmVector2 : NamedVariable { public Vector2 Value; public FsmVector2(string name) : base(name) { } }

    public class FsmVariables
    {
        private readonly Dictionary<string, NamedVariable> vars = new Dictionary<string, NamedVariable>();

        public NamedVariable Add(NamedVariable v) { vars[v.Name] = v; return v; }
        private T Get<T>(string name) where T : NamedVariable
            => name != null && vars.TryGetValue(name, out NamedVariable v) ? v as T : null;
        public FsmFloat GetFsmFloat(string name) => Get<FsmFloat>(name);
        public FsmInt GetFsmInt(string name) => Get<FsmInt>(name);
        public FsmVector2 GetFsmVector2(string name) => Get<FsmVector2>(name);
        public FsmBool FindFsmBool(string name) => Get<FsmBool>(name);
    }

    public class FsmState
    {
        public string Name;
        /// <summary>
        /// Actions here are plain delegates run in list order, where PlayMaker states hold
        /// FsmStateAction objects with their own OnEnter and OnUpdate methods.
        /// </summary>
        public List<Action> Enter = new List<Action>();
        public List<Action> EveryFrame = new List<Action>();
        public Dictionary<string, string> Transitions = new Dictionary<string, string>();
        public FsmState(string name) { Name = name; }
    }

    public class Fsm
    {
        public FsmVariables Variables = new FsmVariables();
        public string ActiveStateName;
        private readonly Dictionary<string, FsmState> states = new Dictionary<string, FsmState>();
        private FsmState startState;
        private bool started;
        private int changes; // counts state changes, so actions can tell the state was left under them

        public FsmState AddState(string name)
        {
            FsmState s = new FsmState(name);
            states[name] = s;
            // The first state added becomes the start state, where PlayMaker takes the start state
            // from its named Fsm.StartState.
            if (startState == null) startState = s;
            return s;
        }

        public void AddTransition(string from, string eventName, string to) => states[from].Transitions[eventName] = to;

        private FsmState Active => ActiveStateName != null && states.TryGetValue(ActiveStateName, out FsmState s) ? s : null;

        public void Event(string eventName)
        {
            FsmState s = Active;
            // Only the active state's own transitions are looked up, so an event without a
            // transition there is dropped; PlayMaker's global transitions have no counterpart
            // here.
            if (s == null || eventName == null || !s.Transitions.TryGetValue(eventName, out string target)) return;
            EnterState(states[target]);
        }

        private void EnterState(FsmState s)
        {
            ActiveStateName = s.Name;
            int mark = ++changes;
            foreach (Action a in s.Enter.ToArray())
            {
                a();
                if (changes != mark) return; // an Enter action switched state: skip the rest
            }
        }

        public void Start()
        {
            if (started || startState == null) return;
            started = true;
            EnterState(startState);
        }

        public void Update()
        {
            FsmState s = Active;
            if (s == null) return;
            int mark = changes;
            foreach (Action a in s.EveryFrame.ToArray())
            {
                a();
                if (changes != mark) return;
            }
        }
    }
}

public class PlayMakerFSM : MonoBehaviour
{
    public HutongGames.PlayMaker.Fsm Fsm = new HutongGames.PlayMaker.Fsm();
    public void SendEvent(string e) => Fsm.Event(e);
    private void Start() => Fsm.Start();
    private void Update() => Fsm.Update();
}

public class PlayMakerGlobals
{
    public static PlayMakerGlobals Instance { get; } = new PlayMakerGlobals();
    public HutongGames.PlayMaker.FsmVariables Variables = new HutongGames.PlayMaker.FsmVariables();
}

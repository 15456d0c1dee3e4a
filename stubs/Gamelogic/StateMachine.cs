// Stand-in for the Gamelogic Extensions plug-in (namespace Gamelogic.Extensions): the
// StateMachine<TLabel> that Airplane runs its flight states on. Written from the scripts' use.
using System;
using System.Collections.Generic;

namespace Gamelogic.Extensions
{
    /// <summary>
    /// States keyed by label, each with optional start/update/stop actions. Setting CurrentState
    /// runs the old state's onStop (if there was one) and then the new state's onStart;
    /// Update() runs the current state's onUpdate.
    /// </summary>
    public class StateMachine<TLabel>
    {
        class State
        {
            public Action onStart, onUpdate, onStop;
        }

        readonly Dictionary<TLabel, State> states = new Dictionary<TLabel, State>();
        State currentState;
        TLabel currentLabel;

        public void AddState(TLabel label, Action onStart = null, Action onUpdate = null, Action onStop = null)
        {
            states[label] = new State { onStart = onStart, onUpdate = onUpdate, onStop = onStop };
        }

        public TLabel CurrentState
        {
            get { return currentLabel; }
            set
            {
                State next;
                if (!states.TryGetValue(value, out next))
                    throw new ArgumentException("StateMachine: no state was added for label " + value);
                State old = currentState;
                // The new state is current before its onStart runs, so onStart may change state again.
                currentState = next;
                currentLabel = value;
                if (old != null && old.onStop != null) old.onStop();
                if (next.onStart != null) next.onStart();
            }
        }

        public void Update()
        {
            if (currentState != null && currentState.onUpdate != null) currentState.onUpdate();
        }
    }
}

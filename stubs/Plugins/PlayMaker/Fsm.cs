// Stand-in for PlayMaker's Fsm (Hutong Games): a state machine; events move it between states, whose actions call the GameObject's methods.
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    [System.Serializable]
    public class Fsm
    {
        public const string FinishedEvent = "FINISHED";

        public PlayMakerFSM Owner;
        public FsmVariables Variables = new FsmVariables();
        public List<FsmState> States = new List<FsmState>();
        public List<FsmTransition> GlobalTransitions = new List<FsmTransition>();
        public string StartState;

        // the running state, its age, the time since its actions last ran, and whether it has finished
        string activeStateName;
        int enteredCount;
        float stateTime;
        float repeatTime;
        bool finished;

        public string ActiveStateName
        {
            get { return activeStateName; }
        }

        public FsmState AddState(string name, params string[] actions)
        {
            FsmState state = new FsmState();
            state.Name = name;
            state.Actions = actions;
            States.Add(state);
            return state;
        }

        public void AddGlobalTransition(string eventName, string toState)
        {
            FsmTransition transition = new FsmTransition();
            transition.EventName = eventName;
            transition.ToState = toState;
            GlobalTransitions.Add(transition);
        }

        // (Re)starts at StartState.
        public void Start()
        {
            if (StartState != null)
                SetState(StartState);
        }

        // The active state's transition for the event, else a global one, is taken.
        // An event the states do not handle goes to the GameObject as a message of the same name.
        public void Event(string eventName)
        {
            FsmState active = Find(activeStateName);
            string target = active != null ? Target(active.Transitions, eventName) : null;
            if (target == null)
                target = Target(GlobalTransitions, eventName);
            if (target != null)
                SetState(target);
            else if (eventName != FinishedEvent)
                Owner.gameObject.SendMessage(eventName, null, SendMessageOptions.DontRequireReceiver);
        }

        public void SetState(string stateName)
        {
            FsmState state = Find(stateName);
            if (state == null)
            {
                Debug.LogError("FSM " + Owner.name + " has no state " + stateName);
                return;
            }
            activeStateName = stateName;
            enteredCount++;
            stateTime = 0f;
            repeatTime = 0f;
            finished = false;
            RunActions(state);
        }

        internal void Update(float deltaTime)
        {
            FsmState state = Find(activeStateName);
            if (state == null)
                return;
            int entered = enteredCount;
            stateTime += deltaTime;
            bool repeats = state.EveryFrame || state.RepeatVariable != null;
            if (repeats)
            {
                repeatTime += deltaTime;
                if (state.EveryFrame || repeatTime >= Variables.GetFsmFloat(state.RepeatVariable).Value)
                {
                    repeatTime = 0f;
                    RunActions(state);
                    if (entered != enteredCount)
                        return;
                }
            }
            if (!finished && (state.WaitVariable != null ? stateTime >= Variables.GetFsmFloat(state.WaitVariable).Value : !repeats))
            {
                finished = true;
                Event(FinishedEvent);
            }
        }

        // Each action is a method of the GameObject's scripts; an event raised by one ends the state's remaining actions.
        void RunActions(FsmState state)
        {
            int entered = enteredCount;
            foreach (string action in state.Actions)
            {
                Owner.gameObject.SendMessage(action, null, SendMessageOptions.DontRequireReceiver);
                if (entered != enteredCount)
                    return;
            }
        }

        FsmState Find(string stateName)
        {
            foreach (FsmState state in States)
            {
                if (state.Name == stateName)
                    return state;
            }
            return null;
        }

        static string Target(List<FsmTransition> transitions, string eventName)
        {
            foreach (FsmTransition transition in transitions)
            {
                if (transition.EventName == eventName)
                    return transition.ToState;
            }
            return null;
        }
    }
}

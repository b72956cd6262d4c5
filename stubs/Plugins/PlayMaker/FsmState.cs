// Stand-in for PlayMaker's FsmState (Hutong Games): a state's actions (methods called on the FSM's GameObject), its timing and its transitions.
using System.Collections.Generic;

namespace HutongGames.PlayMaker
{
    [System.Serializable]
    public class FsmState
    {
        public string Name;

        // methods sent (as messages) to the FSM's GameObject when the state is entered
        public string[] Actions = new string[0];

        // run the actions again every frame, or every RepeatVariable seconds when that variable is named
        public bool EveryFrame;
        public string RepeatVariable;

        // the state ends (event FINISHED) after WaitVariable seconds; with no wait and no repeat, on the next frame
        public string WaitVariable;

        public List<FsmTransition> Transitions = new List<FsmTransition>();

        public FsmState AddTransition(string eventName, string toState)
        {
            FsmTransition transition = new FsmTransition();
            transition.EventName = eventName;
            transition.ToState = toState;
            Transitions.Add(transition);
            return this;
        }
    }

    [System.Serializable]
    public class FsmTransition
    {
        public string EventName;
        public string ToState;
    }
}

// Stand-in for PlayMaker's FsmVariables (Hutong Games): an FSM's float variables by name; a missing one is created at 0.
using System.Collections.Generic;

namespace HutongGames.PlayMaker
{
    [System.Serializable]
    public class FsmVariables
    {
        public List<FsmFloat> FloatVariables = new List<FsmFloat>();

        public FsmFloat GetFsmFloat(string name)
        {
            foreach (FsmFloat variable in FloatVariables)
            {
                if (variable.Name == name)
                    return variable;
            }
            FsmFloat created = new FsmFloat();
            created.Name = name;
            FloatVariables.Add(created);
            return created;
        }
    }
}

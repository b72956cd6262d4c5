// Stand-in for PlayMaker's PlayMakerFSM (Hutong Games): the component that runs an FSM on its GameObject, starting at Start and ticking each frame.
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    [SerializeField] Fsm fsm;

    public Fsm Fsm
    {
        get
        {
            if (fsm == null)
                fsm = new Fsm();
            fsm.Owner = this;
            return fsm;
        }
    }

    public FsmVariables FsmVariables
    {
        get { return Fsm.Variables; }
    }

    public void SendEvent(string eventName)
    {
        Fsm.Event(eventName);
    }

    void Start()
    {
        Fsm.Start();
    }

    void Update()
    {
        Fsm.Update(Time.deltaTime);
    }
}

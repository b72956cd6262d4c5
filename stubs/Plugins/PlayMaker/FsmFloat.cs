// Stand-in for PlayMaker's FsmFloat (Hutong Games): a named float variable of an FSM.
namespace HutongGames.PlayMaker
{
    [System.Serializable]
    public class FsmFloat
    {
        public string Name;
        public float Value;
    }
}

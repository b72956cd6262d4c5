using UnityEngine;

// Wrapper of the Tapsell rewarded-video ads. No ad network answers here: no ad is shown and no reward is given.
public class TapsellManager : MonoBehaviour
{
    public enum TapsellADReason
    {
        AddOneEnergy
    }

    public static TapsellManager Me;

    public string strNoAdAvailable;

    void Awake()
    {
        Me = this;
    }

    public void ShowAD(TapsellADReason reason)
    {
        GUIControl.Me.ShowToast(strNoAdAvailable, 1f);
    }
}

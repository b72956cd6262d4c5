/*
 * Error dialog: SetData writes the whole serialized data string into the error label, the support
 * button calls the Android plugin's support screen, and Update fades the centre container.
 */
using UnityEngine;

public class WidgetGooglePlayProblem: MenuWidget 
{
    public UILabel lblErrorNo;

    private UIWidget CenterContainer;


    private void Start()
    {
        CenterContainer = transform.FindChild("Center Container").GetComponent<UIWidget>();
    }

    protected override void SetData(string serializedData)
    {
        base.SetData(serializedData);

        lblErrorNo.text = serializedData;
    }

    public void btnCallSupport_Clicked()
    {
        AndroidPlugin.CallShowSupport();
    }

    private void Update()
    {
        base.Update();
        CenterContainer.alpha = ShowPercent;
    }


}

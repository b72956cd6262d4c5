using UnityEngine;

/// <summary>
/// Extremely simple script that calculates the average time it takes to complete a frame and displays it as fps.
/// </summary>

public class FPSDisplay : MonoBehaviour
{
    public GUIStyle style;
    public UILabel lblFPS;
    private float fps = 60;

    void Start()
    {
    }

    void Update()
    {
        // Each frame moves fps toward the instant rate 1/dt by a 5*dt share of the gap; at 60 fps
        // that is about 8% per frame.
        fps += 5.0f * Time.unscaledDeltaTime * (1.0f / Time.unscaledDeltaTime - fps);
        lblFPS.text = "FPS : " + Mathf.RoundToInt(fps).ToString();
    }

    void OnGUI()
    {
        if (Manager.Me.DebugMode)
        {
            float w = Screen.width;
            float h = Screen.height;

            Rect rect = new Rect(0, 0, w, h);
            string text = string.Format("{0:F1}", fps);
            GUI.Label(rect, text, style);

        }
    }
}

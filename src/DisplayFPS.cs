/*
 * Counts frames over a measuring window and draws the average frame rate, rounded up, in orange
 * near the bottom-right corner.
 */
using UnityEngine;

public class DisplayFPS : MonoBehaviour
{
    public float fpsMeasuringDelta = 2.0f;

    private float timePassed;
    private int m_FrameCount = 0;
    private float m_FPS = 0.0f;

    // Use this for initialization
    void Start()
    {
        timePassed = 0.0f;
    }

    void Update()
    {
        m_FrameCount = m_FrameCount + 1;
        timePassed = timePassed + Time.deltaTime;

        if (timePassed > fpsMeasuringDelta)
        {
            // For example, 61 frames over 2.02 s gives about 30.2, shown as 31; the counters then
            // restart, and the label reads 0 until the first window closes.
            m_FPS = m_FrameCount / timePassed;

            timePassed = 0.0f;
            m_FrameCount = 0;
        }
    }

    private void OnGUI()
    {
        GUIStyle style = new GUIStyle();

        style.normal.background = null;
        style.normal.textColor = new Color(1.0f, 0.5f, 0F);
        style.fontSize = 30;
        style.alignment = TextAnchor.MiddleRight;

        GUI.Label(new Rect(Screen.width - 210, Screen.height - 100, 200, 100), "FPS: " + Mathf.CeilToInt(m_FPS), style);
    }
}

/*
 * Requests 60 frames per second and draws a smoothed frame time and fps readout in red at the top
 * left of the screen.
 */
using UnityEngine;
 
public class FPSDisplay : MonoBehaviour
{
    float deltaTime = 0.0f;
 
    void Start()
    {
        Application.targetFrameRate = 60;
    }
    void Update()
    {
        // Moving average that shifts 10% toward the latest frame time each frame, e.g. 0.02 toward
        // 0.016 gives 0.0196.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }
 
    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();
 
        // Label height and font size are 2% of screen height, using integer division, e.g. 21
        // pixels at a height of 1080.
        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 2 / 100;
        style.normal.textColor = Color.red;
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, text, style);
    }
}

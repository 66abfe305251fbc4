/*
 * Draws a debug label near the bottom centre with frame time, frame rate, managed memory and ping,
 * each switched by its own toggle method. Update smooths Time.deltaTime, and OnGUI formats it only
 * while showDebug is on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FPSDisplay : MonoBehaviour
{
    float deltaTime = 0.0f;
    bool showMemory;
    bool collectMemory;
    bool showDebug;
    bool showPing;
    ViewerManager viewer;

    void Update()
    {
        // Each frame moves the average 10% toward the new delta, so a jump from 16 ms to 33 ms
        // reads 17.7 ms on the next frame.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        if (showDebug)
        {
            int w = Screen.width, h = Screen.height;

            GUIStyle style = new GUIStyle();

            Rect rect = new Rect(w / 2, (h - 60), 0, 0);
            style.alignment = TextAnchor.MiddleCenter;
            style.fontSize = h * 2 / 100;
            style.normal.textColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            float msec = deltaTime * 1000.0f;
            float fps = 1.0f / deltaTime;

            long ping = 0;
            if (collectMemory)
            {
                System.GC.Collect();
            }

            if (showPing)
            {
                // showPing only turns on through togglePing, which also supplies the viewer; parts
                // switched off print as 0.
                ping = viewer.m_Network.pingLatency;
            }

            long memory = 0;
            if(showMemory)
            {
                memory = System.GC.GetTotalMemory(false);
            }
            
            
            string text = string.Format("{0:0.0} ms ({1:0.} fps) {2:D} bytes\nPing: {3:D}", msec, fps, (int)memory, (int)ping);
            GUI.Label(rect, text, style);
        }
    }

    public void togglePing(ViewerManager viewer)
    {
        this.viewer = viewer;
        this.showPing = !this.showPing;
    }

    public void toggleGarbage()
    {
        this.collectMemory = !this.collectMemory;
    }

    public void toggleMemory()
    {
        this.showMemory = !this.showMemory;
    }

    public void toggleDebug()
    {
        this.showDebug = !this.showDebug;
    }
}

/*
 * Draws a red frame-time and FPS label in the screen's top-left corner, based on a smoothed frame
 * duration.
 */
using System;
using UnityEngine;

public class DisplayFPSCounter : MonoBehaviour
{
	private float deltaTime = 0;
	
	private void Update()
	{
		// An exponential moving average: each frame moves deltaTime 10% of the way toward the
		// latest frame time.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
	}

	private void OnGUI()
	{
		int w = Screen.width, h = Screen.height;
		
		GUIStyle style = new GUIStyle();
		
		Rect rect = new Rect(0, 0, w + 5, h * 2 / 100 + 5);
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = h * 2 / 80;
		style.normal.textColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
		float msec = deltaTime * 1000.0f;
		float fps = 1.0f / deltaTime;
		string text = String.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
		
		GUI.Label(rect, text, style);
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Simple log window.
/// </summary>

[AddComponentMenu("NGUI/Internal/Debug")]
public class NGUIDebug : MonoBehaviour
{
	static List<string> mLines = new List<string>();
	static NGUIDebug mInstance = null;

	/// <summary>
	/// Log the specified text (visible in the window) and the Unity console.
	/// </summary>

	static public void Log(string text)
	{
		// In play mode the text goes only to the window. Debug.Log is used only outside play mode.
		if (Application.isPlaying)
		{
			// The oldest line is removed once there are more than 20, so the window holds at most
			// 21 lines.
			if (mLines.Count > 20) mLines.RemoveAt(0);
			mLines.Add(text);

			// Create the logging instance automatically
			if (mInstance == null)
			{
				// Created on first use and kept across scene loads, so the window stays visible
				// after a scene change.
				GameObject go = new GameObject("_NGUI Debug");
				mInstance = go.AddComponent<NGUIDebug>();
				DontDestroyOnLoad(go);
			}
		}
		else Debug.Log(text);
	}

	/// <summary>
	/// Draw the bounds as a rectangle at the depth of their center.
	/// </summary>

	static public void DrawBounds(Bounds b)
	{
		Vector3 c = b.center;
		Vector3 min = b.center - b.extents;
		Vector3 max = b.center + b.extents;

		// Only the x/y rectangle is drawn, at the centre's z. The depth extent is ignored.
		Debug.DrawLine(new Vector3(min.x, min.y, c.z), new Vector3(max.x, min.y, c.z), Color.red);
		Debug.DrawLine(new Vector3(min.x, min.y, c.z), new Vector3(min.x, max.y, c.z), Color.red);
		Debug.DrawLine(new Vector3(max.x, min.y, c.z), new Vector3(max.x, max.y, c.z), Color.red);
		Debug.DrawLine(new Vector3(min.x, max.y, c.z), new Vector3(max.x, max.y, c.z), Color.red);
	}

	/// <summary>
	/// Draw the log window.
	/// </summary>

	void OnGUI()
	{
		// OnGUI can run several times per frame. Each pass redraws the whole list.
		for (int i = 0, imax = mLines.Count; i < imax; ++i)
			GUILayout.Label(mLines[i]);
	}
}

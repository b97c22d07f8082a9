// Stand-in for the log reporter (the "Reporter" component of a logs-viewer asset, with the game's own members): working, headless — it keeps the game's log lines, nothing is drawn.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class Reporter : MonoBehaviour
{
	public static Reporter Instance = null;

	// One entry per log message (each ends with a line break, so the entries can be joined as they are).
	public List<string> liLogs = new List<string>();

	void Awake()
	{
		Instance = this;
	}

	void OnEnable()
	{
		Application.logMessageReceived += OnLogMessage;
	}

	void OnDisable()
	{
		Application.logMessageReceived -= OnLogMessage;
	}

	private void OnLogMessage(string _condition, string _stackTrace, LogType _type)
	{
		liLogs.Add(string.Format("[{0}] {1}\n", _type, _condition));
	}

	public void SendYourLatLng(double _lat, double _lng)
	{
		liLogs.Add(string.Format(CultureInfo.InvariantCulture, "[Location] {0}, {1}\n", _lat, _lng));
	}
}

using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class HUDFPS : MonoBehaviour
{
	private float accum = 0; //FPS accumulated over the interval
	private int frames = 0; //Frames drawn over the interval
	private float timeleft; //Left time for current interval

	public float updateInterval = 0.5f;

	private Text txtFPS;

	void Start()
	{
		txtFPS = GetComponent<Text>();
		timeleft = updateInterval;
	}

	void Update()
	{
		timeleft -= Time.deltaTime;
		// Each frame adds its own rate scaled by timeScale: 0.02 s at scale 1 adds 50. The shown
		// value is the mean of these rates, not frames divided by elapsed time.
		accum += Time.timeScale / Time.deltaTime;
		++frames;

		// Interval ended - update GUI text and start new interval
		if (timeleft <= 0.0)
		{
			// display two fractional digits (f2 format)
			float fps = accum / frames;
			string format = System.String.Format("{0:F2}", fps);
			txtFPS.text = format;

			if (fps < 10) txtFPS.color = Color.red;
			else if (fps < 30) txtFPS.color = Color.yellow;
			else txtFPS.color = Color.green;

			// Restart the window from the full interval. Any overshoot past zero is dropped, not
			// carried over.
			timeleft = updateInterval;
			accum = 0.0F;
			frames = 0;
		}
	}
}

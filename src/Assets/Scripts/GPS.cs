using UnityEngine;
using System.Collections;
using OtherNetwork;

public class GPS : MonoBehaviour 
{
	public static GPS Instance = null;
	LocationInfo YourLocationInfo;
	double dLatitude;
	double dLongtitude;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		Init();
		DontDestroyOnLoad(gameObject);
	}

	public void Init()
	{
		StartCoroutine(InitGPS());
	}

	IEnumerator InitGPS()
	{
		if(Input.location.isEnabledByUser)
		{
			Input.location.Start();
			// Polls at most 20 times, one second apart, while the service is still initializing;
			// on timeout setup ends and no position is ever reported.
			int maxwait = 20;
			while(Input.location.status == LocationServiceStatus.Initializing && maxwait > 0)
			{
				yield return new WaitForSeconds(1);
				maxwait--;
			}
			
			if(maxwait < 1)
			{
				yield break;
			}
			
			StartCoroutine(UpdateGPS());
		}
		else
		{
			yield return null;
		}
	}

	IEnumerator UpdateGPS()
	{
		WaitForSeconds wait = new WaitForSeconds(10);
		while(true)
		{
			// On failure the service is stopped and setup restarts from scratch, so this loop ends
			// and a new one replaces it.
			if(Input.location.status == LocationServiceStatus.Failed)
			{
				Input.location.Stop();
				StartCoroutine(InitGPS());
				yield break;
			}
			else
			{
				YourLocationInfo = Input.location.lastData;
				// Coordinates are rounded to six decimal places and reported every 10 seconds.
				dLongtitude = System.Math.Round(YourLocationInfo.longitude, 6);
				dLatitude = System.Math.Round(YourLocationInfo.latitude, 6);

				Reporter.Instance.SendYourLatLng(dLatitude, dLongtitude);
			}

			yield return wait;
		}
	}

}

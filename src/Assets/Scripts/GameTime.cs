using UnityEngine;
using System.Collections;
using System;
using OtherNetwork;

public class GameTime : MonoBehaviour 
{
	private static bool bFromServer = false;
	private static float fSec = 0f;
	private static DateTime now = DateTime.Now;
	/// <summary>
	/// Returns the last server time plus the seconds counted since it arrived. Device time is used
	/// until a sync succeeds, and again after any failed sync.
	/// </summary>
	public static DateTime Now
	{
		get
		{
			if (bFromServer)
			{
				return now.AddSeconds(fSec);
			}

			return DateTime.Now;
		}
	}

	Coroutine procCheck;
	void Start()
	{
		StartCoroutine(AutoTimeSync());
		DontDestroyOnLoad(gameObject);
	}

	IEnumerator AutoTimeSync()
	{
		// Requests a resync every 30 seconds without waiting for the previous reply.
		WaitForSeconds wait = new WaitForSeconds(30);
		while(true)
		{
			ServerlessManager.Instance.Get_From_Server_KSTTime
				(
				new ServerlessManager.Getter(
				(data) =>
				{
					bFromServer = true;
					// The flag is set before FromServer starts because FromServer only counts
					// while it is true. Each success restarts the counter, so Now is measured from
					// the newest server value.
					now = DateTime.Parse(Convert.ToString(data));
					if (procCheck != null)
					{
						StopCoroutine(procCheck);
					}
					procCheck = StartCoroutine(FromServer());
				}),
				new ActionAfterFailed(
					() =>
					{
						// Now falls back to device time here. The counter coroutine keeps running
						// and is replaced on the next success.
						bFromServer = false;
					}
					)
				);
			yield return wait;
		}
	}

	/// <summary>
	/// Accumulates frame time since the last sync. If the flag is already cleared it exits at once
	/// and leaves fSec unchanged.
	/// </summary>
	IEnumerator FromServer()
	{
		if (bFromServer)
		{
			fSec = 0f;
			while(true)
			{
				yield return null;
				fSec += Time.deltaTime;
			}
		}
		yield break;
	}


	void Update () 
	{
		// hidden status : 만렙유저
		if (HiddenStatus.Instance != null)
		{
			// Each counter stops accumulating at its cap: 3 h = 10800 s, 7 h = 25200 s.
			if (HiddenStatus.Instance.GetValue("playtime_3hour") < 60 * 60 * 3)		// 세 시간보다 작으면 누적
			{
				HiddenStatus.Instance.AddValue("playtime_3hour", Time.deltaTime);
			}

			if (HiddenStatus.Instance.GetValue("playtime_7hour") < 60 * 60 * 7)		// 일곱 시간보다 작으면 누적
			{
				HiddenStatus.Instance.AddValue("playtime_7hour", Time.deltaTime);
			}


			// 시간이 흐르고 3 or 7시간을 넘기면 새로고침 따리딴~
			if (HiddenStatus.Instance.GetValue("playtime_3hour") >= 60*60*3 || HiddenStatus.Instance.GetValue("playtime_7hour") >= 60*60*7)
			{
				// Reflesh is called every frame while either cap is reached; only a positive
				// result adds status points.
				int point = HiddenStatus.Instance.Reflesh();
				if (point > 0)
				{
					AppData.nStatusPoint += point;
				}
			}
		}



		// igaworks : ltv event
		if (Time.time >= 60 && Time.time < 3 * 60)
		{
			if (IgaworksManager.Instance.GetFirstTimeExperience("1minutes") == -1)
			{
				IgaworksManager.Instance.FirstTimeExperience("1minutes");
			}

			if (IgaworksManager.Instance.GetRetention("1minutes") == -1)
			{
				IgaworksManager.Instance.Retention("1minutes");
			}
		}
		else if (Time.time >= 3 * 60 && Time.time < 5 * 60)
		{
			if (IgaworksManager.Instance.GetFirstTimeExperience("3minutes") == -1)
			{
				IgaworksManager.Instance.FirstTimeExperience("3minutes");
			}

			if (IgaworksManager.Instance.GetRetention("3minutes") == -1)
			{
				IgaworksManager.Instance.Retention("3minutes");
			}
		}
		else if (Time.time >= 5 * 60 && Time.time < 10 * 60)
		{
			if (IgaworksManager.Instance.GetFirstTimeExperience("5minutes") == -1)
			{
				IgaworksManager.Instance.FirstTimeExperience("5minutes");
			}

			if (IgaworksManager.Instance.GetRetention("5minutes") == -1)
			{
				IgaworksManager.Instance.Retention("5minutes");
			}
		}
		else if (Time.time >= 10 * 60 && Time.time < 20 * 60)
		{
			if (IgaworksManager.Instance.GetFirstTimeExperience("10minutes") == -1)
			{
				IgaworksManager.Instance.FirstTimeExperience("10minutes");
			}

			if (IgaworksManager.Instance.GetRetention("10minutes") == -1)
			{
				IgaworksManager.Instance.Retention("10minutes");
			}
		}
		else if (Time.time >= 20 * 60 && Time.time < 30 * 60)
		{
			if (IgaworksManager.Instance.GetFirstTimeExperience("20minutes") == -1)
			{
				IgaworksManager.Instance.FirstTimeExperience("20minutes");
			}

			if (IgaworksManager.Instance.GetRetention("20minutes") == -1)
			{
				IgaworksManager.Instance.Retention("20minutes");
			}
		}
		else if (Time.time >= 30 * 60)
		{
			if (IgaworksManager.Instance.GetFirstTimeExperience("30minutes_over") == -1)
			{
				IgaworksManager.Instance.FirstTimeExperience("30minutes_over");
			}

			if (IgaworksManager.Instance.GetRetention("30minutes_over") == -1)
			{
				IgaworksManager.Instance.Retention("30minutes_over");
			}
		}
	}
}

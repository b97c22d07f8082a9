/*
 * Shows a speech bubble above an owner monster. Talking waits a random gap, then shows a random
 * localized line from strMalmals in the bubble picked by nType for fTalkingTime seconds. CheckMe,
 * which Talking starts, hides the bubbles and deactivates this object once the owner is inactive
 * or has no HP.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MonsterTolk : MonoBehaviour
{
	public GameObject Owner;
	public GameObject[] TalkType;	// 0:BigDialog, 1:MiniDialog
	public int nType;               // TalkType 잡아둘 값
	public string[] strMalmals;
	Coroutine procBill;
	Coroutine procTalk;

	public float fTalkingTime = 2f;
	public float fMinTum = 3f;
	public float fMaxTum = 30f;

	void Start()
	{
		for (int a = 0; a < TalkType.Length; a++) TalkType[a].SetActive(false);
		StartMal();

		// Unparented, so its placement comes only from the positions set by Update and Talking.
		transform.SetParent(null);
	}

	public void StartMal()
	{
		// A repeat call stops the earlier Talking loop before starting a new one.
		if (null != procBill)
		{
			StopCoroutine(procBill);
			procBill = null;
		}

		if (null != procTalk)
		{
			StopCoroutine(procTalk);
			procTalk = null;
		}
		 
		procTalk = StartCoroutine(Talking()); 

		// For an owner tagged RobyMob, registers this bubble on its RobyGoblinWrrCtrl and, when
		// that controller's nState is 1, swaps in three fixed line keys.
		if (Owner && Owner.CompareTag("RobyMob"))
		{
			Owner.GetComponent<RobyGoblinWrrCtrl>().mal = gameObject;

			if (Owner.GetComponent<RobyGoblinWrrCtrl>().nState == 1)
			{
				strMalmals = new string[] { "disc_Lobby_GBL_Ment6", "disc_Lobby_GBL_Ment7", "disc_Lobby_GBL_Ment8"};
			}
		}
	}

	void Update()
	{
		if (Owner)
		{
			// Places the bubble 1.35 units above the owner and copies the camera's rotation so it
			// faces the view.
			transform.position = Owner.transform.position + new Vector3(0f, 1.35f, 0f);
			transform.rotation = Camera.main.transform.rotation;
		}
		else
		{
			// Reached only when Owner is null or destroyed, so the first test is true and the
			// bubble shuts down.
			if (!Owner || !Owner.activeSelf || Owner.GetComponent<MonsterBase>().info.fHP <= 0f)
			{
				for (int a = 0; a < TalkType.Length; a++) TalkType[a].SetActive(false);
				if (null != procBill) { StopCoroutine(procBill); procBill = null; }
				if (null != procTalk) { StopCoroutine(procTalk); procTalk = null; }
				gameObject.SetActive(false);
			}
		}
	}

	IEnumerator Bill()
	{
		while (true)
		{
			transform.position = Owner.transform.position + new Vector3(0f, 1.35f, 0f);
			transform.rotation = Camera.main.transform.rotation;

			yield return null;
		}
	}

	IEnumerator CheckMe()
	{
		while (true)
		{
			// Polls each frame; the loop ends when the owner is deactivated or its HP drops to 0
			// or below.
			if (!Owner.activeSelf || Owner.GetComponent<MonsterBase>().info.fHP <= 0f) break;

			yield return null;
		}

		for (int a = 0; a < TalkType.Length; a++) TalkType[a].SetActive(false);
		if (null != procBill) { StopCoroutine(procBill); procBill = null; }
		if (null != procTalk) { StopCoroutine(procTalk); procTalk = null; }

		gameObject.SetActive(false);
	}

	IEnumerator Talking()
	{
		StartCoroutine(CheckMe());
		while (true)
		{
			// With no lines, or with a dead owner, it only yields and checks again next frame.
			if (0 < strMalmals.Length && 0 < Owner.GetComponent<MonsterBase>().info.fHP)
			{
				// The gap is a random float between fMinTum and fMaxTum, by default 3 to 30
				// seconds.
				yield return new WaitForSeconds(Random.Range(fMinTum, fMaxTum));
				string mal = LocalizedDiscription.GetDiscript(strMalmals[Random.Range(0, strMalmals.Length)]);

				for (int a = 0; a < TalkType.Length; a++)
				{
					if (a == nType)
					{
						TalkType[a].SetActive(true);
						TalkType[a].GetComponentInChildren<Text>().text = mal;
						transform.position = Owner.transform.position + new Vector3(0f, 1.35f, 0f);
						transform.rotation = Camera.main.transform.rotation;
					}
					else TalkType[a].SetActive(false);
				}
				yield return new WaitForSeconds(fTalkingTime);

				for (int a = 0; a < TalkType.Length; a++) TalkType[a].SetActive(false);
			}
			else yield return null;
		}
	}
}

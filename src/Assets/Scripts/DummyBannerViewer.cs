using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class DummyBannerViewer : MonoBehaviour 
{
	private RectTransform rt;
	private Image img;
	// Use this for initialization
	void Start () 
	{
		rt = gameObject.GetComponent<RectTransform>();
		img = gameObject.GetComponent<Image>();
		// Hidden right after caching its components; Update does not run until another script
		// reactivates this object.
		gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () 
	{
		rt.sizeDelta = new Vector2(AdMobManager.Instance.GetBannerWidth(), AdMobManager.Instance.GetBannerHeight());
		img.enabled = !AdMobManager.Instance.IsEmptyBanner();
	}
}

// Stand-in for the Google Mobile Ads (AdMob) Unity plugin, legacy API (GoogleMobileAds.Api): plain, headless; no ad ever loads unless a test makes ads available (AdsTestHook).
using System;

namespace GoogleMobileAds.Api
{
	// Test hook: MakeAvailable(true) lets every later LoadAd succeed (OnAdLoaded, IsLoaded true, and Show plays the ad:
	// a rewarded video pays OnAdRewarded before OnAdClosed); MakeAvailable(false), the default, makes every LoadAd fail.
	// Reset() = MakeAvailable(false) and a fresh RewardBasedVideoAd.Instance (no handlers). Events fire at once, inside the call.
	public static class AdsTestHook
	{
		internal static bool bAvailable;
		internal const string strNoFill = "No fill";

		public static void MakeAvailable(bool _available) { bAvailable = _available; }

		public static void Reset()
		{
			bAvailable = false;
			RewardBasedVideoAd.Forget();
		}
	}

	public static class MobileAds
	{
		/// <summary>
		/// This does nothing, where the real plugin starts the SDK.
		/// </summary>
		public static void Initialize(string _appId) { }
	}

	public class AdRequest
	{
		private AdRequest() { }

		public class Builder
		{
			public Builder AddTestDevice(string _deviceId) { return this; }

			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class Reward : EventArgs
	{
		public string Type { get; set; }
		public double Amount { get; set; }
	}

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize(320, 50);

		public int Width { get; private set; }
		public int Height { get; private set; }

		public AdSize(int _width, int _height)
		{
			Width = _width;
			Height = _height;
		}
	}

	public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center }

	internal static class AdLoader
	{
		// Runs one load: OnAdLoaded when ads are available, else OnAdFailedToLoad. Returns whether it loaded.
		internal static bool Load(object _sender, EventHandler<EventArgs> _loaded, EventHandler<AdFailedToLoadEventArgs> _failed)
		{
			if (AdsTestHook.bAvailable)
			{
				if (_loaded != null) { _loaded(_sender, EventArgs.Empty); }
				return true;
			}
			if (_failed != null) { _failed(_sender, new AdFailedToLoadEventArgs { Message = AdsTestHook.strNoFill }); }
			return false;
		}
	}

	// Nothing is drawn: a banner only loads (or fails to) and reports its size.
	public class BannerView
	{
		private readonly AdSize size;
		private bool bDestroyed;

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		public BannerView(string _adUnitId, AdSize _size, AdPosition _position)
		{
			size = _size ?? AdSize.Banner;
		}

		public void LoadAd(AdRequest _request)
		{
			if (bDestroyed) { return; }
			AdLoader.Load(this, OnAdLoaded, OnAdFailedToLoad);
		}

		public void Show() { }
		public void Hide() { }
		public void Destroy() { bDestroyed = true; }
		public void SetPosition(AdPosition _position) { }
		public void SetPosition(int _x, int _y) { }
		/// <summary>
		/// Returns the size given, not scaled by screen density as the real plugin's pixel width
		/// is: Banner gives 320.
		/// </summary>
		public float GetWidthInPixels() { return size.Width; }
		public float GetHeightInPixels() { return size.Height; }
	}

	public class InterstitialAd
	{
		private bool bLoaded;
		private bool bDestroyed;

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdClosed;

		public InterstitialAd(string _adUnitId) { }

		public void LoadAd(AdRequest _request)
		{
			if (bDestroyed) { return; }
			bLoaded = AdLoader.Load(this, OnAdLoaded, OnAdFailedToLoad);
		}

		public bool IsLoaded() { return bLoaded; }

		// Plays the loaded ad to its end: the viewer closes it at once.
		public void Show()
		{
			if (!bLoaded || bDestroyed) { return; }
			bLoaded = false;
			if (OnAdClosed != null) { OnAdClosed(this, EventArgs.Empty); }
		}

		public void Destroy() { bDestroyed = true; bLoaded = false; }
	}

	public class RewardBasedVideoAd
	{
		private static RewardBasedVideoAd instance;
		private bool bLoaded;

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<Reward> OnAdRewarded;

		public static RewardBasedVideoAd Instance
		{
			get
			{
				if (instance == null) { instance = new RewardBasedVideoAd(); }
				return instance;
			}
		}

		private RewardBasedVideoAd() { }

		internal static void Forget() { instance = null; }

		public void LoadAd(AdRequest _request, string _adUnitId)
		{
			bLoaded = AdLoader.Load(this, OnAdLoaded, OnAdFailedToLoad);
		}

		public bool IsLoaded() { return bLoaded; }

		// Plays the loaded video to its end: the reward is paid, then the viewer closes it.
		public void Show()
		{
			if (!bLoaded) { return; }
			bLoaded = false;
			// The reward is a fixed 1 "reward", where the real one pays the amount set for the ad
			// unit.
			if (OnAdRewarded != null) { OnAdRewarded(this, new Reward { Type = "reward", Amount = 1 }); }
			if (OnAdClosed != null) { OnAdClosed(this, EventArgs.Empty); }
		}
	}
}

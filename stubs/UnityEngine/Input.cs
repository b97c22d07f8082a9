// Stand-in for the Unity engine (UnityEngine): plain, headless; touches and location come only from Engine.SetTouches/SetLocation (none, and location off, by default).
namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4,
	}

	/// <summary>
	/// Only phase and position here; Unity's Touch also has fingerId, deltaPosition and more.
	/// </summary>
	public struct Touch
	{
		public TouchPhase phase { get; set; }
		public Vector2 position { get; set; }
	}

	public enum LocationServiceStatus
	{
		Stopped = 0,
		Initializing = 1,
		Running = 2,
		Failed = 3,
	}

	public struct LocationInfo
	{
		internal LocationInfo(float _latitude, float _longitude) { latitude = _latitude; longitude = _longitude; }

		public float latitude { get; }
		public float longitude { get; }
	}

	public sealed class LocationService
	{
		internal bool bEnabledByUser;
		internal LocationInfo infoDevice;

		public bool isEnabledByUser => bEnabledByUser;
		public LocationServiceStatus status { get; private set; }
		public LocationInfo lastData { get; private set; }

		/// <summary>
		/// Status changes at once here, where Unity's passes through Initializing first.
		/// </summary>
		public void Start()
		{
			status = bEnabledByUser ? LocationServiceStatus.Running : LocationServiceStatus.Failed;
			if (bEnabledByUser) lastData = infoDevice;
		}

		public void Stop() => status = LocationServiceStatus.Stopped;

		internal void SetDevice(bool _enabledByUser, float _lat, float _lng)
		{
			bEnabledByUser = _enabledByUser;
			infoDevice = new LocationInfo(_lat, _lng);
			if (status == LocationServiceStatus.Running)
			{
				if (_enabledByUser) lastData = infoDevice;
				else status = LocationServiceStatus.Failed;
			}
		}
	}

	public sealed class Input
	{
		internal static Touch[] arrTouches = new Touch[0];
		static LocationService locService = new LocationService();

		public static int touchCount => arrTouches.Length;
		public static Touch GetTouch(int _index) => arrTouches[_index];
		public static LocationService location => locService;

		internal static void ResetDevices()
		{
			arrTouches = new Touch[0];
			locService = new LocationService();
		}
	}
}

// Stand-in for the Unity engine (UnityEngine): the stand-in's own host API (not Unity's): the device hooks of Engine, for tests and the start program.
namespace UnityEngine
{
	public static partial class Engine
	{
		// Location services: switched on or off by the user, and the device's position.
		public static void SetLocation(bool _enabledByUser, float _lat, float _lng) => Input.location.SetDevice(_enabledByUser, _lat, _lng);

		// The touches of the screen, until the next call.
		public static void SetTouches(params Touch[] _touches) => Input.arrTouches = _touches ?? new Touch[0];

		// The platform account that Social.localUser.Authenticate signs in with.
		public static void SignIn(string _id) => Social.SetAccount(_id ?? "");
		public static void SignOut() => Social.SetAccount(null);

		public static void SetSystemLanguage(SystemLanguage _lang) => Application.systemLanguage = _lang;

		// Back to the defaults: no touches, location off, not signed in.
		internal static void ResetDevices()
		{
			Input.ResetDevices();
			Social.ResetDevices();
		}
	}
}

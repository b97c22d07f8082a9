// Stand-in for the Unity engine (UnityEngine): plain, headless; the platform's local user, signed in only after Engine.SignIn.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		static LocalUser user = new LocalUser();

		public static ILocalUser localUser => user;

		internal static void SetAccount(string _id) => user.SetAccount(_id);
		internal static void ResetDevices() => user = new LocalUser();

		internal sealed class LocalUser : ILocalUser
		{
			string strAccount;
			bool bAuthenticated;

			public bool authenticated => bAuthenticated;
			public string id => bAuthenticated ? strAccount : "";

			// Answers at once: true when the device has a signed-in account.
			public void Authenticate(Action<bool> _callback)
			{
				bAuthenticated = strAccount != null;
				_callback?.Invoke(bAuthenticated);
			}

			internal void SetAccount(string _id)
			{
				strAccount = _id;
				if (_id == null) bAuthenticated = false;
			}
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> _callback);
		bool authenticated { get; }
	}
}

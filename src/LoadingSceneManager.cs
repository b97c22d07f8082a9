public class LoadingSceneManager
{
	// login states are AppData's
	public static class LoginState
	{
		public const AppData.LOGIN_STATE None = AppData.LOGIN_STATE.LOGIN_NONE;
	}
}

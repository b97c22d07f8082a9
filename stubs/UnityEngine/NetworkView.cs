// Stand-in for the Unity engine (UnityEngine): plain, headless; the legacy network view component, with nothing on it.
namespace UnityEngine
{
	public sealed class NetworkView : Behaviour
	{
	}
}

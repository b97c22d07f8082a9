// Stand-in for the Unity engine (UnityEngine.Networking): plain; the game only imports the namespace.
namespace UnityEngine.Networking
{
	// A namespace exists in C# only with a type in it.
	internal static class NamespacePlaceholder
	{
	}
}

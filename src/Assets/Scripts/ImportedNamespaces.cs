// Namespaces that some scripts import and that hold nothing the game uses any more.
// A namespace only exists in C# when it holds a type, so each gets an empty placeholder.
namespace Extentions
{
	// placeholder: nothing of this namespace is used (DragonianCtrl, FallenFireMgcCtrl, FallenMgcCtrl, FireBearCtrl import it)
	internal class ExtentionsPlaceholder
	{
	}
}

namespace UnityStorage.UnityStorageInfo
{
	// placeholder: nothing of this namespace is used (MantismanCtrl, MermanMgcCtrl import it)
	internal class UnityStorageInfoPlaceholder
	{
	}
}

namespace OtherNetwork
{
	// placeholder: nothing of this namespace is used (GPS, GameTime import it)
	internal class OtherNetworkPlaceholder
	{
	}
}

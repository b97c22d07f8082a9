// Stand-in for the IGAWorks Android Unity plugin (IgaworksUnityAOS): plain; every call is taken and does nothing (no analytics, no push).
namespace IgaworksUnityAOS
{
	public class IgaworksUnityPluginAOS
	{
		public static void InitPlugin() { }

		public static class Common
		{
			public static void startSession() { }
			public static void endSession() { }
			public static void setUserId(string _userId) { }
		}

		public static class Adbrix
		{
			public static void firstTimeExperience(string _activity) { }
			public static void retention(string _activity) { }
			public static void buy(string _activity) { }
			public static void purchase(string _orderID, string _productID, string _productName, double _price, int _quantity, string _currency, string _category) { }
		}

		public static class LiveOps
		{
			public static void initialize() { }
			public static void resume() { }
			public static void pause() { }
			public static void enableService(bool _enable) { }
			public static void setNormalClientPushEvent(int _deliveryTime, string _bodyText, int _eventId, bool _alwaysIsShown) { }
		}
	}
}

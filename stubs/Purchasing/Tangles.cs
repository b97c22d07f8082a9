// Stand-in for Unity IAP's project-generated obfuscated store keys (GooglePlayTangle, AppleTangle): plain; fixed placeholder bytes, the stand-in store needs no real key.
using System.Text;

public static class GooglePlayTangle
{
	public static byte[] Data() { return Encoding.UTF8.GetBytes("stand-in Google Play public key"); }
}

public static class AppleTangle
{
	public static byte[] Data() { return Encoding.UTF8.GetBytes("stand-in Apple root certificate"); }
}

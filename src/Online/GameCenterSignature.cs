#if UNITY_IOS
using System.Security.Cryptography.X509Certificates;
#endif

namespace Online
{
	public class GameCenterSignature
	{
		public delegate void OnSucceeded(string PublicKeyUrl, ulong timestamp, string signature, string salt, string playerID, string alias, string bundleID);
		public delegate void OnFailed(string Reason);

		public static void Generate(OnSucceeded OnSucceeded, OnFailed OnFailed)
		{
			OnFailed("GameCenter authentication is only available for iOS");
		}
	}
}

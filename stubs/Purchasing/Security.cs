// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security): plain; accepts only receipts that the stand-in store (FakeStore) issued for a paid purchase.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing.Security
{
	public class IAPSecurityException : Exception
	{
		public IAPSecurityException() { }
		public IAPSecurityException(string _message) : base(_message) { }
	}

	public interface IPurchaseReceipt
	{
		string productID { get; }
		DateTime purchaseDate { get; }
		string transactionID { get; }
	}

	internal class StoreReceipt : IPurchaseReceipt
	{
		public string productID { get; set; }
		public DateTime purchaseDate { get; set; }
		public string transactionID { get; set; }
	}

	public class CrossPlatformValidator
	{
		private readonly byte[] arrGoogleKey;
		private readonly string strBundleID;

		/// <summary>
		/// The Apple root certificate is ignored in this stub; Unity IAP uses it to check App Store
		/// receipts.
		/// </summary>
		public CrossPlatformValidator(byte[] _googlePublicKey, byte[] _appleRootCert, string _appBundleId)
		{
			arrGoogleKey = _googlePublicKey;
			strBundleID = _appBundleId;
		}

		/// <summary>
		/// No signature is checked here: a receipt passes only if the stub store issued exactly
		/// this text.
		/// </summary>
		public IPurchaseReceipt[] Validate(string _receipt)
		{
			if (string.IsNullOrEmpty(_receipt)) { throw new IAPSecurityException("No receipt"); }
			if (arrGoogleKey == null || arrGoogleKey.Length == 0) { throw new IAPSecurityException("No store key to check the receipt with"); }

			string strTransactionID;
			try
			{
				var dic = JsonConvert.DeserializeObject<Dictionary<string, object>>(_receipt);
				object oID;
				strTransactionID = dic != null && dic.TryGetValue("TransactionID", out oID) ? Convert.ToString(oID) : null;
			}
			catch (JsonException)
			{
				throw new IAPSecurityException("Receipt is not valid JSON");
			}

			FakeStore.Issued issued = FakeStore.FindIssued(strTransactionID);
			if (issued == null || issued.strReceipt != _receipt) { throw new IAPSecurityException("Receipt was not issued by the store"); }
			if (issued.strBundleID != strBundleID) { throw new IAPSecurityException("Receipt is for another app: " + issued.strBundleID); }

			return new IPurchaseReceipt[]
			{
				new StoreReceipt { productID = issued.strStoreSpecificID, purchaseDate = issued.dtPurchase, transactionID = issued.strTransactionID },
			};
		}
	}
}

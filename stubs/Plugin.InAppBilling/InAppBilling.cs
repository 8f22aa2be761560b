// Stand-in for the Plugin.InAppBilling package (Google Play billing), which no registry here serves.
// There is no store on this machine: it connects, lists no products and no purchases, and a purchase always fails.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
	public enum ItemType { InAppPurchase, Subscription }

	public enum PurchaseState { Purchased, PaymentPending }

	public enum PurchaseError
	{
		GeneralError, BillingUnavailable, DeveloperError, ItemUnavailable, ServiceUnavailable, AppStoreUnavailable,
		PaymentNotAllowed, PaymentInvalid, InvalidProduct, ProductRequestFailed, RestoreFailed, UserCancelled, AlreadyOwned
	}

	public class InAppBillingPurchaseException : Exception
	{
		public PurchaseError PurchaseError { get; }

		public InAppBillingPurchaseException(PurchaseError error) : base(error.ToString())
		{
			PurchaseError = error;
		}
	}

	public class InAppBillingPurchase
	{
		public string TransactionIdentifier { get; set; }
		public string ProductId { get; set; }
		public DateTime TransactionDateUtc { get; set; }
		public PurchaseState State { get; set; }
		public bool? IsAcknowledged { get; set; }
	}

	public class SubscriptionOfferDetail
	{
		public string BasePlanId { get; set; }
		public string OfferId { get; set; }
		public string OfferToken { get; set; }
	}

	public class InAppBillingProductAndroidExtras
	{
		public List<SubscriptionOfferDetail> SubscriptionOfferDetails { get; set; }
	}

	public class InAppBillingProduct
	{
		public string ProductId { get; set; }
		public long MicrosPrice { get; set; }
		public string LocalizedPrice { get; set; }
		public string CurrencyCode { get; set; }
		public InAppBillingProductAndroidExtras AndroidExtras { get; set; }
	}

	public interface IInAppBilling
	{
		Task<bool> ConnectAsync(bool enablePendingPurchases = true);
		Task DisconnectAsync();
		Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
		Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
		Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null, string subOfferToken = null);
		Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier);
	}

	public static class CrossInAppBilling
	{
		public static IInAppBilling Current { get; } = new InAppBillingImplementation();
	}

	public class InAppBillingImplementation : IInAppBilling
	{
		// The activity the billing flow would show its sheet over (set by MainApplication).
		public static Android.App.Activity Activity { get; set; }

		// The purchases the store holds for this user: none. Only a test fills these, to run the code's handling of one.
		public static readonly Dictionary<ItemType, List<InAppBillingPurchase>> Purchases = new Dictionary<ItemType, List<InAppBillingPurchase>>
		{
			{ ItemType.InAppPurchase, new List<InAppBillingPurchase>() },
			{ ItemType.Subscription, new List<InAppBillingPurchase>() },
		};

		/// <summary>
		/// Reports success at once with nothing to connect to; the real plugin binds the Google
		/// Play billing service and may return false.
		/// </summary>
		public Task<bool> ConnectAsync(bool enablePendingPurchases = true)
		{
			return Task.FromResult(true);
		}

		public Task DisconnectAsync()
		{
			return Task.CompletedTask;
		}

		/// <summary>
		/// Gives no products for any ids, where the real plugin asks the store for their details.
		/// </summary>
		public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
		{
			return Task.FromResult(Enumerable.Empty<InAppBillingProduct>());
		}

		public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
		{
			return Task.FromResult<IEnumerable<InAppBillingPurchase>>(Purchases[itemType].ToList());
		}

		public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null, string subOfferToken = null)
		{
			return Task.FromException<InAppBillingPurchase>(new InAppBillingPurchaseException(PurchaseError.BillingUnavailable));
		}

		/// <summary>
		/// Only marks a matching entry in Purchases as acknowledged; the real plugin acknowledges
		/// the purchase with Google Play.
		/// </summary>
		public Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier)
		{
			var result = new List<(string Id, bool Success)>();
			foreach (var id in transactionIdentifier)
			{
				var purchase = Purchases.Values.SelectMany(x => x).FirstOrDefault(x => x.TransactionIdentifier == id);
				if (purchase != null)
				{
					purchase.IsAcknowledged = true;
				}
				result.Add((id, purchase != null));
			}
			return Task.FromResult<IEnumerable<(string Id, bool Success)>>(result);
		}
	}
}

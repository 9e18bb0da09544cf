// Stand-in for outside services (not Unity's code): Unity IAP, Unity Ads, Android Java calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Purchasing.Security;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum PurchaseProcessingResult { Complete, Pending }

	// The stand-in store: declines every purchase unless a test sets Pays.
	public static class TestStore
	{
		public static bool Pays;
		internal static HashSet<string> receipts = new HashSet<string>();
		internal static void Reset() { Pays = false; receipts = new HashSet<string>(); }
	}

	public interface IPurchasingModule { }
	public interface IStoreConfiguration { }
	public interface IStoreExtension { }
	public interface IGooglePlayConfiguration : IStoreConfiguration { void SetPublicKey(string key); }
	public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
	public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}
	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
	}

	public class ConfigurationBuilder : IGooglePlayConfiguration
	{
		internal List<ProductDefinition> defs = new List<ProductDefinition>();
		public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();
		public ConfigurationBuilder AddProduct(string id, ProductType type) { defs.Add(new ProductDefinition { id = id, type = type }); return this; }
		public T Configure<T>() where T : IStoreConfiguration => (T)(object)this;
		public void SetPublicKey(string key) { }
	}

	public class ProductDefinition
	{
		public string id { get; internal set; }
		public ProductType type { get; internal set; }
	}
	/// <summary>
	/// The price string is fixed for every product, unlike Unity IAP, which gives the store's
	/// localized price.
	/// </summary>
	public class ProductMetadata { public string localizedPriceString => "¥120"; }
	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public ProductMetadata metadata { get; } = new ProductMetadata();
		public bool availableToPurchase => true;
		public string receipt { get; internal set; }
		public bool hasReceipt => receipt != null;
	}
	public class ProductCollection
	{
		internal Product[] list;
		public Product[] all => list;
		public Product WithID(string id) => list.FirstOrDefault(p => p.definition.id == id);
	}
	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; internal set; }
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new Store { listener = listener, products = new ProductCollection { list = builder.defs.Select(d => new Product { definition = d }).ToArray() } };
			// Initialization here always succeeds with every product the builder defined and never
			// calls OnInitializeFailed, unlike Unity IAP, which can fail.
			Engine.later.Add(() => listener.OnInitialized(store, store));
		}
	}

	class Store : IStoreController, IExtensionProvider, IAppleExtensions
	{
		internal IStoreListener listener;
		public ProductCollection products { get; internal set; }
		public void InitiatePurchase(Product product) => Engine.later.Add(() =>
		{
			if (!TestStore.Pays) { listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled); return; }
			var r = $"{{\"Store\":\"TestStore\",\"TransactionID\":\"{Guid.NewGuid()}\",\"Payload\":\"{product.definition.id}\"}}";
			TestStore.receipts.Add(r);
			if (product.definition.type != ProductType.Consumable) product.receipt = r;
			// The returned PurchaseProcessingResult is ignored, so Pending has no effect here,
			// whereas Unity IAP keeps a pending purchase open until it is confirmed.
			listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = new Product { definition = product.definition, receipt = r } });
		});
		public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;
		/// <summary>
		/// Restore always reports success and replays no purchases through ProcessPurchase, unlike
		/// Unity IAP on Apple platforms.
		/// </summary>
		public void RestoreTransactions(Action<bool> callback) => Engine.later.Add(() => callback(true));
	}
}

namespace UnityEngine.Purchasing.Security
{
	public class IAPSecurityException : Exception { public IAPSecurityException(string m) : base(m) { } }
	public interface IPurchaseReceipt { }
	public static class GooglePlayTangle { public static byte[] Data() => new byte[0]; }
	public static class AppleTangle { public static byte[] Data() => new byte[0]; }

	// Passes only the receipts the stand-in store issued.
	public class CrossPlatformValidator
	{
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }
		public IPurchaseReceipt[] Validate(string unityIAPReceipt)
		{
			if (unityIAPReceipt == null || !TestStore.receipts.Contains(unityIAPReceipt)) throw new IAPSecurityException("Invalid receipt");
			// No signature is checked and an empty array is returned, unlike Unity IAP, which
			// verifies the receipt against the store keys and returns its parsed receipts.
			return new IPurchaseReceipt[0];
		}
	}
}

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }
	public class ShowOptions { public Action<ShowResult> resultCallback; }

	// An ad is always ready and always watched to the end.
	public static class Advertisement
	{
		public static bool IsReady() => true;
		public static void Show(string placementId, ShowOptions options) => Engine.later.Add(() => options?.resultCallback?.Invoke(ShowResult.Finished));
	}
}

namespace UnityEngine
{
	// Only com.unity3d.player.UnityPlayer -> currentActivity -> getExternalFilesDir(null) -> getAbsolutePath().
	public class AndroidJavaObject : IDisposable
	{
		internal string kind;
		internal AndroidJavaObject() { }
		public T Call<T>(string method, params object[] args)
		{
			if (kind == "activity" && method == "getExternalFilesDir" && typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject { kind = Path.Combine(Application.persistentDataPath, "external") };
			if (kind != "activity" && kind != "class" && method == "getAbsolutePath" && typeof(T) == typeof(string)) return (T)(object)kind;
			throw new Exception("java.lang.NoSuchMethodError: " + method);
		}
		public T GetStatic<T>(string field)
		{
			if (kind == "class" && field == "currentActivity" && typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject { kind = "activity" };
			throw new Exception("java.lang.NoSuchFieldError: " + field);
		}
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
		{
			if (className != "com.unity3d.player.UnityPlayer") throw new Exception("java.lang.ClassNotFoundException: " + className);
			kind = "class";
		}
	}
}

// Stand-in for Soomla Store's purchase types and MarketItem, with the real constructors; only the members Norlavia uses.
using System.Globalization;

namespace Soomla.Store
{
	public abstract class PurchaseType
	{
	}

	public class PurchaseWithMarket : PurchaseType
	{
		public MarketItem MarketItem;

		public PurchaseWithMarket(string productId, double price) : this(new MarketItem(productId, price))
		{
		}

		public PurchaseWithMarket(MarketItem marketItem)
		{
			MarketItem = marketItem;
		}
	}

	public class PurchaseWithVirtualItem : PurchaseType
	{
		public string TargetItemId;
		public int Amount;

		public PurchaseWithVirtualItem(string targetItemId, int amount)
		{
			TargetItemId = targetItemId;
			Amount = amount;
		}

		public bool CanAfford()
		{
			return StoreInventory.GetItemBalance(TargetItemId) >= Amount;
		}
	}

	public class MarketItem
	{
		public string ProductId;
		public string MarketPriceAndCurrency;
		public string MarketDescription = "";

		public MarketItem(string productId, double price)
		{
			ProductId = productId;
			// Always a dollar price built from the given price, while Soomla takes this localized
			// string from the market.
			MarketPriceAndCurrency = "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
		}
	}
}

// Stand-in for Soomla Store's domain classes (entities, currencies, goods, packs) with the real constructors; only the members Norlavia uses.

namespace Soomla.Store
{
	public abstract class SoomlaEntity
	{
		public string Name;
		public string Description;

		protected SoomlaEntity(string name, string description, string id)
		{
			Name = name;
			Description = description;
			ID = id;
		}

		public string ID { get; private set; }
	}

	public abstract class VirtualItem : SoomlaEntity
	{
		protected VirtualItem(string name, string description, string itemId) : base(name, description, itemId)
		{
		}

		public string ItemId { get { return ID; } }
	}

	public abstract class PurchasableVirtualItem : VirtualItem
	{
		public PurchaseType PurchaseType;

		protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId)
		{
			PurchaseType = purchaseType;
		}
	}

	public class VirtualCurrency : VirtualItem
	{
		public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId)
		{
		}
	}

	public class VirtualCurrencyPack : PurchasableVirtualItem
	{
		public int CurrencyAmount;
		public string CurrencyItemId;

		public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
			CurrencyAmount = currencyAmount;
			CurrencyItemId = currencyItemId;
		}
	}

	public abstract class VirtualGood : PurchasableVirtualItem
	{
		protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType)
		{
		}
	}

	public class LifetimeVG : VirtualGood
	{
		public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType)
		{
		}
	}

	public class SingleUseVG : VirtualGood
	{
		public SingleUseVG(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType)
		{
		}
	}

	// Named by the game's event handlers only: the catalogue holds no equippable or upgrade goods.
	public class EquippableVG { }

	/// <summary>
	/// Here it is empty and outside the VirtualGood family, unlike Soomla's UpgradeVG, which is a
	/// purchasable virtual good.
	/// </summary>
	public class UpgradeVG { }
}

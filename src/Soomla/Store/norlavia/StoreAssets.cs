/*
 * Defines the store catalog given to the Soomla store through IStoreAssets: three virtual
 * currencies, ten virtual goods and two coin packs, all keyed by the id constants declared first.
 * Power-ups and the meteor strike are single-use goods priced in coins, and scanners are
 * single-use goods bought through the app market. The three lifetime goods are one-time market
 * purchases. UpgradeMenu and StoreBuyHelper use these same ids to look up balances and to choose
 * how a purchase is made.
 */
namespace Soomla.Store.norlavia
{
	public class StoreAssets : IStoreAssets
	{
		public const string COINS_ITEM_ID = "coins_gold";
		public const string XP_ID = "xp_currency";
		public const string SKILL_POINT_ID = "skill_point";

		public const string DOUBLE_DAMAGE_ID = "double_damage_upg";
		public const string DOUBLE_RATE_ID = "double_rate_upg";
		public const string SHIELD_ID = "shield_upg";
		public const string METEOR_STRIKE_ID = "meteor_strike";

		// also the scanner prefab names; market items use their item id as product id
		public const string SCANNER_SMALL_ID = "scanner_small";
		public const string SCANNER_MEDIUM_ID = "scanner_medium";
		public const string SCANNER_LARGE_ID = "scanner_large";

		public const string GO_PREMIUM_ID = "go_premium";
		public const string DOUBLE_COINS_ID = "double_coins";
		public const string DOUBLE_XP_ID = "double_xp";

		public enum InAppProductType
		{
			CurrencyPack,
			MarketItem
		}

		/// <summary>
		/// The member names double as the display names of the first three goods through ToString,
		/// so renaming a member renames its good.
		/// </summary>
		public enum NameConstants
		{
			DoubleDamageUPG,
			DoubleRateUPG,
			ShieldUPG
		}

		/// <summary>
		/// Being static, this one instance is returned by every GetCurrencies call, while Coins and
		/// XP are built anew on each call.
		/// </summary>
		public static VirtualCurrency SKILL_POINT = new VirtualCurrency("Skill Point", "Spent on weapon upgrades", SKILL_POINT_ID);

		public VirtualCurrency[] GetCurrencies()
		{
			return new VirtualCurrency[] {
				new VirtualCurrency("Coins", "Coins", COINS_ITEM_ID),
				new VirtualCurrency("XP", "Experience points", XP_ID),
				SKILL_POINT
			};
		}

		public VirtualGood[] GetGoods()
		{
			// Coin-priced goods are paid from the Coins balance, such as 50 coins for
			// DoubleDamageUPG. Market-priced goods pass their own id as the product id, along with
			// the listed price.
			return new VirtualGood[] {
				new SingleUseVG(NameConstants.DoubleDamageUPG.ToString(), "Doubles a weapon's damage for a while", DOUBLE_DAMAGE_ID, new PurchaseWithVirtualItem(COINS_ITEM_ID, 50)),
				new SingleUseVG(NameConstants.DoubleRateUPG.ToString(), "Doubles a weapon's rate of fire for a while", DOUBLE_RATE_ID, new PurchaseWithVirtualItem(COINS_ITEM_ID, 50)),
				new SingleUseVG(NameConstants.ShieldUPG.ToString(), "Shields a weapon for a while", SHIELD_ID, new PurchaseWithVirtualItem(COINS_ITEM_ID, 75)),
				new SingleUseVG("Meteor Strike", "Calls a meteor strike on the enemies", METEOR_STRIKE_ID, new PurchaseWithVirtualItem(COINS_ITEM_ID, 150)),
				new SingleUseVG("Small Scanner", "Scans a small area of a planet for coins", SCANNER_SMALL_ID, new PurchaseWithMarket(SCANNER_SMALL_ID, 0.99)),
				new SingleUseVG("Medium Scanner", "Scans a medium area of a planet for coins", SCANNER_MEDIUM_ID, new PurchaseWithMarket(SCANNER_MEDIUM_ID, 1.99)),
				new SingleUseVG("Large Scanner", "Scans a large area of a planet for coins", SCANNER_LARGE_ID, new PurchaseWithMarket(SCANNER_LARGE_ID, 2.99)),
				new LifetimeVG("Go Premium", "Unlocks premium systems and weapons, no ads", GO_PREMIUM_ID, new PurchaseWithMarket(GO_PREMIUM_ID, 4.99)),
				new LifetimeVG("Double Coins", "Doubles the coins you win", DOUBLE_COINS_ID, new PurchaseWithMarket(DOUBLE_COINS_ID, 2.99)),
				new LifetimeVG("Double XP", "Doubles the XP you win", DOUBLE_XP_ID, new PurchaseWithMarket(DOUBLE_XP_ID, 2.99))
			};
		}

		public VirtualCurrencyPack[] GetCurrencyPacks()
		{
			// Each pack credits its amount of COINS_ITEM_ID when bought; for example, the 3.99
			// product adds 5000 coins.
			return new VirtualCurrencyPack[] {
				new VirtualCurrencyPack("1000 Coins", "A pack of 1000 coins", "coins_pack_1000", 1000, COINS_ITEM_ID, new PurchaseWithMarket("coins_pack_1000", 0.99)),
				new VirtualCurrencyPack("5000 Coins", "A pack of 5000 coins", "coins_pack_5000", 5000, COINS_ITEM_ID, new PurchaseWithMarket("coins_pack_5000", 3.99))
			};
		}
	}
}

// Stand-in for Soomla Store's IStoreAssets: the catalogue interface the game's StoreAssets implements.
namespace Soomla.Store
{
	public interface IStoreAssets
	{
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
	}
}

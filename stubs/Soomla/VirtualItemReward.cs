// Stand-in for Soomla's VirtualItemReward: a reward of an amount of a virtual item; Norlavia grants it itself, so only its data is here.
namespace Soomla
{
	public class VirtualItemReward
	{
		public string Name;
		public string AssociatedItemId;
		public int Amount;

		public VirtualItemReward(string rewardId, string name, string associatedItemId, int amount)
		{
			ID = rewardId;
			Name = name;
			AssociatedItemId = associatedItemId;
			Amount = amount;
		}

		public string ID { get; private set; }
	}
}

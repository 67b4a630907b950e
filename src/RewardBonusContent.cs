/// <summary>
/// Data record tying a reward ID and associated item ID to a bonus message and integer percent.
/// </summary>
public class RewardBonusContent
{
	public string rewardID;
	public string associatedItemID;
	public string bonusMsg;
	public int bonusPercent;

	public RewardBonusContent(string rid, string aid, string msg, int p)
	{
		this.rewardID = rid;
		this.associatedItemID = aid;
		this.bonusMsg = msg;
		this.bonusPercent = p;
	}
}

/// <summary>
/// Bundle of reward amounts for coins, XP and other virtual items, defaulting to zero; the
/// constructor sets all eight counts positionally in declared order.
/// </summary>
class VirtualItemRewardCount
{
	public int coins = 0;
	public int DD = 0;
	public int DR = 0;
	public int Shield = 0;
    public int XP = 0;
    public int ScannerSmall = 0;
    public int ScannerMedium = 0;
    public int ScannerLarge = 0;


    public VirtualItemRewardCount(int c, int dd, int dr, int sh, int xp, int ss, int sm, int sl)
	{
		this.coins = c;
		this.DD = dd;
		this.DR = dr;
		this.Shield = sh;
        this.XP = xp;
        this.ScannerSmall = ss;
        this.ScannerMedium = sm;
        this.ScannerLarge = sl;
	}
}

// Stand-in for Stan's Assets' Google Play result types: whether a call succeeded, and what it was about.
public class GooglePlayResult
{
	public GooglePlayResult(bool isSucceeded)
	{
		IsSucceeded = isSucceeded;
	}

	public bool IsSucceeded { get; private set; }
}

public class GP_AchievementResult : GooglePlayResult
{
	public string achievementId;

	public GP_AchievementResult(string achievementId) : base(true)
	{
		this.achievementId = achievementId;
	}
}

public class GP_SpanshotLoadResult : GooglePlayResult
{
	public byte[] bytes;

	public GP_SpanshotLoadResult(byte[] bytes) : base(bytes != null)
	{
		this.bytes = bytes;
	}
}

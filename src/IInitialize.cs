/// <summary>
/// A parameterless setup step; ObjectData.Initialize runs it on every implementer in its hierarchy.
/// </summary>
public interface IInitialize
{
	void Initialize();
}

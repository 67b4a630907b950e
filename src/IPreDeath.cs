/// <summary>
/// A hook that ObjectData.PreDeath runs on every implementer in its hierarchy.
/// </summary>
public interface IPreDeath
{
	void PreDeath();
}

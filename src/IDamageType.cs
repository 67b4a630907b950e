/// <summary>
/// Lets an object take typed damage spread over a duration.
/// </summary>
public interface IDamageType
{
	void TakeDamage(DamageSystem.DamageType type, float duration, int totalDamage);
}

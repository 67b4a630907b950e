/// <summary>
/// Per-stage progress of one objective: the counted value against its limit.
/// </summary>
[System.Serializable]
public class VELTEREL_ObjectiveTarget
{
	public VELTEREL_Objective objective;
	public int currentVal;
	public int maxVal;
}

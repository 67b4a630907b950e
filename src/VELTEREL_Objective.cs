/// <summary>
/// Serializable objective definition: the tracked stat, the direction of the limit and the display
/// text.
/// </summary>
[System.Serializable]
public class VELTEREL_Objective
{
	public enum ObjectiveCriteria { AtMost, AtLeast }

	public string id;
	public string associatedStatID;
	public ObjectiveCriteria criteria;
	public string displayString;
}

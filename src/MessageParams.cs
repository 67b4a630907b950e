/// <summary>
/// An empty serializable type with no members.
/// </summary>
[System.Serializable]
public class MessageParams
{
}

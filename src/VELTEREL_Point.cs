/// <summary>
/// Serializable 2D point, as produced by GetPointsOnACircle.
/// </summary>
[System.Serializable]
public class VELTEREL_Point
{
	public float x;
	public float y;
}

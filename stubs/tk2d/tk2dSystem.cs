// Stand-in for 2D Toolkit's tk2dSystem (Unikron Software): holds the atlas platform ("1x", "2x", "4x").
public static class tk2dSystem
{
	public static string CurrentPlatform { get; set; }
}

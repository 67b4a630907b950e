// Stand-in for 2D Toolkit's tk2dCameraResolutionOverride (Unikron Software): holds the scale mode; only the members Norlavia calls.
public class tk2dCameraResolutionOverride
{
	public enum AutoScaleMode
	{
		None,
		StretchToFit
	}

	public AutoScaleMode autoScaleMode;
}

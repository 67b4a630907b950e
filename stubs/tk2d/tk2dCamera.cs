// Stand-in for 2D Toolkit's tk2dCamera (Unikron Software): holds its resolution override and renders nothing.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	public tk2dCameraResolutionOverride CurrentResolutionOverride { get; } = new tk2dCameraResolutionOverride();
}

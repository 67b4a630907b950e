// Stand-in for 2D Toolkit's tk2dSprite (Unikron Software): holds its tint and draws nothing.
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
	public Color color { get; set; }
}

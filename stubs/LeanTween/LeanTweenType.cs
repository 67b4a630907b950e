// Stand-in for LeanTween's LeanTweenType (Dented Pixel): the eases Norlavia uses, in the real enum's order.
public enum LeanTweenType
{
	notUsed,
	linear,
	easeInOutQuad,
	easeOutCubic,
	easeOutQuint,
	easeOutSine,
	easeInBack
}

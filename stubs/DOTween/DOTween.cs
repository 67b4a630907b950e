// Stand-in for DOTween (Demigiant): Norlavia only calls DOTween.Init() and tweens nothing with it.
namespace DG.Tweening
{
	public static class DOTween
	{
		public static void Init()
		{
		}
	}
}

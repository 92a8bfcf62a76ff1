// Stand-in for the MelreDor SDK's cross-promotion module (Controller.Instance.Promo): no promo server here, so off.
namespace MelreDor
{
	public class Promo
	{
		public bool IsEnabled { get { return false; } }
	}
}

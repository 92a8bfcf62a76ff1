// Stand-in for TelvelixPlatform.ProductInfo, the platform library's product description (handed on by
// MelreDor.Facade.ProductInfo; nothing in the game reads a member of it).
namespace TelvelixPlatform
{
	public class ProductInfo
	{
	}
}

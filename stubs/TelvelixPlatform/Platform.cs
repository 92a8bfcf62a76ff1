// Stand-in for TelvelixPlatform.Platform, the platform library's store platform.
namespace TelvelixPlatform
{
	public enum Platform
	{
		Other,
		iOS,
		Android
	}
}

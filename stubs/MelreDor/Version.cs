// Stand-in for MelreDor.Version, the SDK's version constant (read by Facade.DeviceInfo).
namespace MelreDor
{
	public static class Version
	{
		public const string Current = "stand-in";
	}
}

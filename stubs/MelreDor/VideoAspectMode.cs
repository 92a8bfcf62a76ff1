// Stand-in for MelreDor.VideoAspectMode, the SDK's movie scaling mode (Facade.PlayMovie's default).
namespace MelreDor
{
	public enum VideoAspectMode
	{
		AspectFit
	}
}

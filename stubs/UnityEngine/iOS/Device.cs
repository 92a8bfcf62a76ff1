// Stand-in for Unity's UnityEngine.iOS.Device: the game only imports the namespace (DeviceLock.cs), so it
// has no members.
namespace UnityEngine.iOS
{
	public static class Device
	{
	}
}

// Stand-in for Unity's WrapMode (UnityEngine): how animations and curves behave past their end.
namespace UnityEngine
{
	public enum WrapMode
	{
		Once = 1,
		Loop = 2,
		PingPong = 4,
		Default = 0,
		ClampForever = 8
	}
}

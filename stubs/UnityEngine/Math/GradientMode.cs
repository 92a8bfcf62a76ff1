// Stand-in for Unity's GradientMode (UnityEngine): blend between keys or take the next key's colour.
namespace UnityEngine
{
	public enum GradientMode
	{
		Blend = 0,
		Fixed = 1
	}
}

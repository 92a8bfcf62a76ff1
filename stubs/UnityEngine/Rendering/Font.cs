// Stand-in for Unity's Font (UnityEngine): an asset reference only (nothing is drawn).
namespace UnityEngine
{
	public class Font : Object
	{
	}
}

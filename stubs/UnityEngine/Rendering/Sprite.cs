// Stand-in for Unity's Sprite (UnityEngine): an asset reference only.
namespace UnityEngine
{
	public class Sprite : Object
	{
	}
}

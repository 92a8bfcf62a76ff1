// The salon chair under the character. Character.LateTick calls LateTick after the animation pass and
// before the root position is cached; nothing in the game assigns Character.chair, so there is no chair work yet.
using UnityEngine;

public class Chair : MonoBehaviour
{
	public void LateTick()
	{
	}
}

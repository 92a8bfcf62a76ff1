// Stand-in for Unity's UnityEngine.UI components used by the game: state only, no layout or drawing.
namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Toggle : MonoBehaviour
	{
		public bool isOn;
	}

	public class Outline : MonoBehaviour
	{
		public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
	}

	public class ContentSizeFitter : MonoBehaviour
	{
		public void SetLayoutVertical() { }
	}
}

// Stand-in for Unity's UI (UnityEngine.UI): plain holders of what the scripts set.
namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Sprite sprite;
		public float fillAmount;
	}

	public class Text : Behaviour
	{
		public string text;
	}

	public class Slider : Behaviour
	{
		public float value;
		public float maxValue;
	}

	public class Button : Behaviour
	{
		public bool interactable = true;
	}
}

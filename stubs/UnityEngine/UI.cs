// Stand-in for the engine's UI: canvases and widgets keep what is set on them; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Canvas : Behaviour { }

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1;
	}

	public class RectTransform : Transform { }
}

namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = new Color(1, 1, 1, 1);
	}

	public class Image : Graphic
	{
		float fill = 1;
		public Sprite sprite { get; set; }
		public float fillAmount { get => fill; set => fill = Mathf.Clamp(value, 0f, 1f); }
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
		public int fontSize { get; set; } = 14;
	}

	public class Slider : MonoBehaviour
	{
		float v;
		/// <summary>
		/// Changing minValue or maxValue leaves value as it is here; Unity clamps it again.
		/// </summary>
		public float minValue { get; set; }
		public float maxValue { get; set; } = 1;
		public float value { get => v; set => v = Mathf.Clamp(value, minValue, maxValue); }
	}

	public class Toggle : MonoBehaviour
	{
		public bool isOn { get; set; } = true;
	}

	public class Dropdown : MonoBehaviour
	{
		public List<OptionData> options { get; set; } = new List<OptionData>();
		public int value { get; set; }

		public class OptionData
		{
			public string text { get; set; }
			public OptionData(string text) { this.text = text; }
		}
	}

	public class InputField : MonoBehaviour
	{
		public string text { get; set; } = "";
	}
}

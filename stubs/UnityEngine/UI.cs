// Stand-in for Unity's UI components: they hold what the scripts set; nothing is drawn.
using System;

namespace UnityEngine.UI
{
	public class Slider : Component
	{
		public float value;
	}

	public class Image : Component
	{
		public Color color;
	}

	public class Text : Component
	{
		public string text;
		public Color color;
	}

	public class Button : Component
	{
		public bool interactable = true;
		// What the editor wires to the click.
		public Action onClick;
	}
}

// Stand-in for the Unity engine's UI: images, texts and buttons that draw nothing.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	/// <summary>
	/// Listeners can only be added in this stub, while Unity's UnityEvent also offers
	/// RemoveListener and RemoveAllListeners.
	/// </summary>
	public delegate void UnityAction();

	public class UnityEvent
	{
		private	List<UnityAction>	_listeners = new List<UnityAction>();

		public void		AddListener(UnityAction call) { _listeners.Add(call); }

		public void		Invoke()
		{
			foreach (var call in _listeners.ToArray())
				call();
		}
	}
}

namespace UnityEngine.UI
{
	public class Image : Component
	{
		public	Sprite			sprite { get; set; }
		public	Color			color { get; set; }
		public	RectTransform	rectTransform { get { return transform as RectTransform; } }
	}

	public class Text : Component
	{
		/// <summary>
		/// The text starts as null in this stub, whereas Unity's Text starts with an empty string.
		/// </summary>
		public	string		text { get; set; }
	}

	public class Button : Component
	{
		public class ButtonClickedEvent : Events.UnityEvent
		{
		}

		public	ButtonClickedEvent	onClick { get; set; } = new ButtonClickedEvent();
	}
}

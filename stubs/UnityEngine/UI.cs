// Stands in for Unity's UI (UnityEngine.UI, EventSystems, Events) and the plain render components and assets.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		internal List<Delegate> listeners = new List<Delegate>();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void Invoke() { foreach (Delegate d in listeners.ToArray()) ((UnityAction)d)(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void Invoke(T0 arg0) { foreach (Delegate d in listeners.ToArray()) ((UnityAction<T0>)d)(arg0); }
	}
}

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	public abstract class Graphic : UIBehaviour { public virtual Color color { get; set; } = Color.white; }
	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
		public Sprite overrideSprite { get; set; }
		public float fillAmount { get; set; } = 1f;
	}

	public class RawImage : MaskableGraphic { public Texture texture { get; set; } }

	public class Text : MaskableGraphic
	{
		string _text = "";
		public virtual string text { get { return _text; } set { _text = value; } }
	}

	public class Selectable : UIBehaviour { public bool interactable { get; set; } = true; }

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		bool _isOn;
		public bool isOn { get { return _isOn; } set { if (_isOn == value) return; _isOn = value; onValueChanged.Invoke(value); } }
	}

	public class InputField : Selectable
	{
		string _text = "";
		public string text { get { return _text; } set { _text = value ?? ""; } }
	}

	public class ScrollRect : UIBehaviour { public Vector2 normalizedPosition { get; set; } }
	public class CanvasScaler : UIBehaviour { public float matchWidthOrHeight { get; set; } }
	public abstract class BaseMeshEffect : UIBehaviour { }
	public class Shadow : BaseMeshEffect { }
	public class Outline : Shadow { }
}

namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		public bool overrideSorting { get; set; }
		public int sortingOrder { get; set; }
	}

	public sealed class Camera : Behaviour { public Color backgroundColor { get; set; } }

	public class Renderer : Component { public bool enabled { get; set; } = true; }
	public sealed class TrailRenderer : Renderer { }

	public sealed class ParticleSystem : Component
	{
		/// <summary>
		/// Empty bodies: no particles are emitted.
		/// </summary>
		public void Play() { }
		public void Stop() { }
	}

	public sealed class Sprite : Object
	{
		public Sprite(string name) { this.name = name; }
		/// <summary>
		/// Texture, rect and pivot are ignored; every created sprite is named "Created".
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite("Created"); }
	}

	public class Texture : Object { }

	public sealed class Texture2D : Texture
	{
		byte[] data;
		/// <summary>
		/// Width and height are ignored.
		/// </summary>
		public Texture2D(int width, int height) { name = ""; }
		public bool LoadImage(byte[] data) { this.data = data; return data != null && data.Length > 0; }
		public byte[] EncodeToPNG()
		{
			// Returns the bytes last passed to LoadImage unchanged, or a fixed embedded image,
			// where Unity encodes the texture's current pixels.
			return data ?? Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
		}
	}
}

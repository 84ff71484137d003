// Stand-in for the Unity engine: the uGUI pieces (UnityEngine.UI), UnityEvent, EventSystems pointer interfaces and
// SceneManager. The uGUI components hold their values; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	public class UnityEvent
	{
		readonly List<UnityAction> m_Calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { m_Calls.Add(call); }
		public void Invoke() { foreach (UnityAction a in m_Calls.ToArray()) a(); }
	}
	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { m_Calls.Remove(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in m_Calls.ToArray()) a(arg0); }
	}
}

namespace UnityEngine.UI
{
	public class UIBehaviour : MonoBehaviour { }
	public class Selectable : UIBehaviour { }
	public class Graphic : UIBehaviour { }
	public class MaskableGraphic : Graphic { }
	public class Button : Selectable, EventSystems.IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
		/// <summary>
		/// Clicks any active, enabled button with any pointer button; Unity's Button also ignores
		/// all but the left button and skips a button that isn't interactable.
		/// </summary>
		public void OnPointerClick(EventSystems.PointerEventData eventData) { if (isActiveAndEnabled) onClick.Invoke(); }
	}
	public class Text : MaskableGraphic
	{
		public string text { get; set; } = "";
		public int fontSize { get; set; } = 14;
	}
	public class Image : MaskableGraphic { }
	public class Mask : UIBehaviour { }
	public class ScrollRect : UIBehaviour { }
	public class Scrollbar : Selectable
	{
		public class ScrollEvent : UnityEvent<float> { }
		float m_Value;
		public ScrollEvent onValueChanged { get; } = new ScrollEvent();
		public float size { get; set; } = 0.2f;
		public float value
		{
			get { return m_Value; }
			set { float v = Mathf.Clamp01(value); if (v == m_Value) return; m_Value = v; onValueChanged.Invoke(v); }
		}
	}
	public class LayoutGroup : UIBehaviour { }
	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize { get; set; } = new Vector2(100, 100);
		public int constraintCount { get; set; } = 2;
	}
}

namespace UnityEngine.EventSystems
{
	public class BaseEventData { }
	public class PointerEventData : BaseEventData { public Vector2 delta { get; set; } }
	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }
	public struct Scene { public string name { get; internal set; } }

	/// <summary>No scene files: a load builds the scene's root object carrying the MonoBehaviour named as the scene.</summary>
	public class SceneManager
	{
		/// <summary>Raised once a loaded scene's objects have woken, before their Start.</summary>
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		internal static void Loaded(string name, bool single) { sceneLoaded?.Invoke(new Scene { name = name }, single ? LoadSceneMode.Single : LoadSceneMode.Additive); }
		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			EngineLoop.LoadScene(sceneName, mode == LoadSceneMode.Single, op);
			return op;
		}
	}
}

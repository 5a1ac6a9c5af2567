// Stand-in for Unity's UI, Events and EventSystems (not Unity's code): the UI objects keep their
// values and fire their events; ExecuteEvents delivers a pointer event to an object's handlers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A call wired in the scene (the host's part): a target object, a method name and an
    /// optional argument. Instantiate copies it, pointed at the copied target.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();
        [NonSerialized] internal List<Delegate> listeners = new List<Delegate>();
        public void RemoveAllListeners() => listeners.Clear();
        /// <summary>The stand-in's own: wires a scene call, as the editor's event list does.</summary>
        public void AddPersistentListener(Object target, string methodName, object argument = null) =>
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        protected void Fire(object[] args)
        {
            foreach (var p in persistentCalls.ToArray())
            {
                if (!p.target) continue;
                var a = p.argument != null ? new[] { p.argument } : args;
                var m = p.target.GetType().GetMethods().FirstOrDefault(x => x.Name == p.methodName && x.GetParameters().Length == a.Length
                    && (a.Length == 0 || a[0] == null || x.GetParameters()[0].ParameterType.IsInstanceOfType(a[0])));
                if (m == null) throw new MissingMethodException(p.target.GetType().Name, p.methodName);
                m.Invoke(p.target, a);
            }
            foreach (var d in listeners.ToArray()) d.DynamicInvoke(args);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() => Fire(new object[0]);
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0) => Fire(new object[] { arg0 });
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public enum EventTriggerType { PointerDown, PointerClick, Drag, BeginDrag, EndDrag }

    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; set; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 delta;
    }

    /// <summary>An EventTrigger's entries, as the editor wires them; the host fires them by type.</summary>
    public class EventTrigger : Behaviour, IPointerDownHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class TriggerEvent : Events.UnityEvent<BaseEventData> { }
        [Serializable] public class Entry { public EventTriggerType eventID; public TriggerEvent callback = new TriggerEvent(); }
        public List<Entry> triggers = new List<Entry>();
        void Fire(EventTriggerType t, BaseEventData d) { foreach (var e in triggers.Where(e => e.eventID == t).ToArray()) e.callback.Invoke(d); }
        public void OnPointerDown(PointerEventData d) => Fire(EventTriggerType.PointerDown, d);
        public void OnPointerClick(PointerEventData d) => Fire(EventTriggerType.PointerClick, d);
        public void OnBeginDrag(PointerEventData d) => Fire(EventTriggerType.BeginDrag, d);
        public void OnDrag(PointerEventData d) => Fire(EventTriggerType.Drag, d);
        public void OnEndDrag(PointerEventData d) => Fire(EventTriggerType.EndDrag, d);
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T>(T handler, BaseEventData eventData);
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick((PointerEventData)d);
        public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, d) => h.OnBeginDrag((PointerEventData)d);
        public static readonly EventFunction<IDragHandler> dragHandler = (h, d) => h.OnDrag((PointerEventData)d);
        public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, d) => h.OnEndDrag((PointerEventData)d);

        /// <summary>Calls the handlers of an active object's enabled components; false when there are none.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData data, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            var hs = target.components.OfType<T>().Where(h => !(h is Behaviour b) || b.enabled).ToArray();
            foreach (var h in hs) functor(h, data);
            return hs.Length > 0;
        }
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public int sortingOrder;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class CanvasScaler : Behaviour
    {
        public Vector2 referenceResolution = new Vector2(800, 600);
        public float matchWidthOrHeight;
    }
    public class GraphicRaycaster : Behaviour { }

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }
    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn = true;
        public bool isOn
        {
            get => m_IsOn;
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
        public void SetIsOnWithoutNotify(bool v) => m_IsOn = v;
        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable) isOn = !isOn;
        }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Password }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        /// <summary>
        /// This InputField never invokes onEndEdit, unlike Unity's, which fires it when the user
        /// finishes editing or submits.
        /// </summary>
        public SubmitEvent onEndEdit = new SubmitEvent();
        public ContentType contentType;
        public int characterLimit;
        public Text textComponent;
        [SerializeField] string m_Text = "";
        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
                if (m_Text == value) return;
                m_Text = value;
                if (textComponent != null) textComponent.text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue, maxValue = 1;
        public bool wholeNumbers;
        [SerializeField] float m_Value;
        public float value
        {
            get => m_Value;
            set
            {
                float v = Mathf.Clamp(wholeNumbers ? Mathf.Round(value) : value, minValue, maxValue);
                if (m_Value == v) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class ScrollRect : Behaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        public RectTransform content;
        public bool horizontal = true;
        [SerializeField] Vector2 m_Position = new Vector2(0, 1);
        public Vector2 normalizedPosition
        {
            get => m_Position;
            set { if (m_Position == value) return; m_Position = value; Scroll(); onValueChanged.Invoke(value); }
        }
        // Moves the content as a drag does: across its width beyond the viewport's (horizontal only).
        void Scroll()
        {
            // Only horizontal scrolling is modelled, and vertical normalized position moves
            // nothing, unlike Unity's ScrollRect, which scrolls on both axes.
            if (content == null || !horizontal || !(content.parent is RectTransform view)) return;
            float w = 0;
            foreach (RectTransform c in content) if (c.gameObject.activeSelf) w += c.sizeDelta.x;
            // The scrollable width is the sum of the active children's widths minus the
            // viewport's, not the content rect's bounds as in Unity; for example, children of 300
            // and 500 in a 600-wide view at x = 0.5 give -0.5 × 200 = -100.
            content.localPosition = new Vector3(-m_Position.x * Math.Max(0, w - view.sizeDelta.x), content.localPosition.y, 0);
        }
        public float horizontalNormalizedPosition { get => m_Position.x; set => normalizedPosition = new Vector2(value, m_Position.y); }
    }

    public class LayoutGroup : Behaviour { }
    /// <summary>
    /// Grid and vertical layout groups do no layout at all in this stub, unlike Unity, which
    /// arranges their children.
    /// </summary>
    public class GridLayoutGroup : LayoutGroup { }
    public class VerticalLayoutGroup : LayoutGroup { }
    public class HorizontalLayoutGroup : LayoutGroup
    {
        // The layout pass: the active children side by side from x = 0, each as wide as its rect.
        void LateUpdate()
        {
            // Padding, spacing, child alignment and child size control are not applied, unlike
            // Unity's HorizontalLayoutGroup.
            float x = 0;
            foreach (RectTransform c in transform)
                if (c.gameObject.activeSelf) { c.localPosition = new Vector3(x, c.localPosition.y, 0); x += c.sizeDelta.x; }
        }
    }
}

// Stand-in for the Unity engine: UnityEvent, the UI components and the pointer events (EventTrigger).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> calls = new List<Delegate>();
        public void RemoveAllListeners() => calls.Clear();

        internal UnityEventBase Clone(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var d in calls) copy.calls.Add(Engine.Rebind(d, map));
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in calls.ToArray()) a(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour { }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is dropped in this stub; Unity's BaseEventData keeps a
        /// reference to it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }

    public enum EventTriggerType
    {
        /// <summary>
        /// Only these five pointer types exist in this stub; Unity's enum also has drag, drop,
        /// scroll, select and other entries.
        /// </summary>
        PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick
    }

    /// <summary>Pointer handlers run the entries of the matching type; the host calls the handlers.</summary>
    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public UnityEvent callback = new UnityEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        void Execute(EventTriggerType id)
        {
            foreach (var e in triggers.ToArray())
                if (e.eventID == id && e.callback != null) e.callback.Invoke();
        }
        public virtual void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter);
        public virtual void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit);
        public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown);
        /// <summary>
        /// There is no OnPointerClick handler in this stub, so entries of type PointerClick, which
        /// is the default for a new Entry, are never run; Unity's EventTrigger does have
        /// OnPointerClick.
        /// </summary>
        public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp);
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Image : MaskableGraphic
    {
        float _fill = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get => _fill; set => _fill = Mathf.Clamp01(value); }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        float _value;
        public float minValue { get; set; } = 0f;
        public float maxValue { get; set; } = 1f;
        public bool wholeNumbers { get; set; }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        /// <summary>Clamped to min..max; a change runs onValueChanged.</summary>
        public float value
        {
            get => _value;
            set => Set(value, true);
        }
        /// <summary>As value, without running onValueChanged.</summary>
        public void SetValueWithoutNotify(float input) => Set(input, false);
        void Set(float input, bool notify)
        {
            float v = Mathf.Clamp(input, minValue, maxValue);
            if (wholeNumbers) v = Mathf.Round(v);
            if (v == _value) return;
            _value = v;
            if (notify) onValueChanged.Invoke(v);
        }
    }

    /// <summary>Keeps normalized scroll positions (0..1); a change runs onValueChanged. Content is not moved.</summary>
    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        Vector2 _pos;
        public RectTransform content, viewport;
        public bool horizontal = true, vertical = true;
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        public Vector2 normalizedPosition
        {
            get => _pos;
            set
            {
                var v = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
                if (v.x == _pos.x && v.y == _pos.y) return;
                _pos = v;
                onValueChanged.Invoke(v);
            }
        }
        public float horizontalNormalizedPosition { get => _pos.x; set => normalizedPosition = new Vector2(value, _pos.y); }
        public float verticalNormalizedPosition { get => _pos.y; set => normalizedPosition = new Vector2(_pos.x, value); }
    }
}

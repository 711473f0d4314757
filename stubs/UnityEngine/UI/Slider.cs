// Stand-in for UnityEngine.UI's base widgets and Slider: widgets kept as data, nothing drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        /// <summary>Also false under an enabled CanvasGroup that is not interactable.</summary>
        public virtual bool IsInteractable() { return interactable && isActiveAndEnabled && GroupsAllowInteraction(); }

        bool GroupsAllowInteraction()
        {
            // Every enabled CanvasGroup up to the root counts here; Unity's Selectable stops
            // climbing at a group that has ignoreParentGroups set.
            for (Transform t = transform; t != null; t = t.parent)
                foreach (var group in t.GetComponents<CanvasGroup>())
                    if (group.enabled && !group.interactable) return false;
            return true;
        }
        /// <summary>
        /// Does nothing in this stub; Unity's Select makes this object the current EventSystem's
        /// selected object.
        /// </summary>
        public virtual void Select() { }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Slider : Selectable, IDragHandler, IPointerDownHandler
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue = 0f;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, false); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, false); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value, false); } }
        public virtual float value { get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; } set { Set(value, true); } }
        public float normalizedValue
        {
            get { return Mathf.Approximately(minValue, maxValue) ? 0f : Mathf.InverseLerp(minValue, maxValue, value); }
            set { this.value = Mathf.Lerp(minValue, maxValue, value); }
        }
        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public virtual void SetValueWithoutNotify(float input) { Set(input, false); }

        protected virtual void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, minValue, maxValue);
            if (wholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }

        /// <summary>A left-button drag on an active, interactable slider moves the value to the pointer's place along its rect, left to right.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (MayDrag(eventData)) UpdateDrag(eventData);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (MayDrag(eventData)) UpdateDrag(eventData);
        }

        bool MayDrag(PointerEventData eventData)
        {
            return IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left;
        }

        void UpdateDrag(PointerEventData eventData)
        {
            var area = transform as RectTransform;
            if (area == null || area.rect.width <= 0f) return;
            Vector2 local;
            // The camera here is always null, as for a screen-space overlay canvas, and the value
            // always runs left to right; Unity's Slider passes the event's pressEventCamera and
            // follows its direction setting.
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(area, eventData.position, null, out local)) return;
            normalizedValue = Mathf.Clamp01((local.x - area.rect.x) / area.rect.width);
        }
    }
}

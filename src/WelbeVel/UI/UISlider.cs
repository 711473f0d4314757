using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace WelbeVel.UI
{
    public class UISlider : Slider, IBeginDragHandler, IEndDragHandler
    {
        public ClickEvent onBeginDrag;
        public ClickEvent onDrag;
        public ClickEvent onEndDrag;

        protected bool _dragging;

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (onBeginDrag != null)
            {
                if (interactable)
                {
                    onBeginDrag.Invoke(eventData);
                }
            }
        }

        public override void OnDrag(PointerEventData eventData)
        {
            // Base call moves the handle before listeners see the event; while dragging the value
            // changes silently.
            _dragging = true;
            base.OnDrag(eventData);
            if (onDrag != null)
            {
                if (interactable)
                {
                    onDrag.Invoke(eventData);
                }
            }
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (onEndDrag != null)
            {
                if (interactable)
                {
                    onEndDrag.Invoke(eventData);
                }
            }

            // Snaps to the nearest whole value on release, e.g. 2.6 becomes 3.
            this.value = Mathf.RoundToInt(this.value);
            _dragging = false;

            if (onValueChanged != null)
                onValueChanged.Invoke(this.value);
        }

        /// <summary>
        /// A drag cut short by disabling gets no OnEndDrag, so the callback is let through again.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            _dragging = false;
        }

        /// <summary>
        /// Drops the callback while dragging, so a drag fires onValueChanged once, in OnEndDrag;
        /// a click on the track or a keyboard move fires it at once.
        /// </summary>
        protected override void Set(float input, bool sendCallback)
        {
            base.Set(input, sendCallback && !_dragging);
        }
    }
}

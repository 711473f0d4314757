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
            // Base call moves the handle before listeners see the event.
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

            if (onValueChanged != null)
                onValueChanged.Invoke(this.value);
        }

        /// <summary>
        /// Always drops the callback, so dragging fires onValueChanged never; it fires once in
        /// OnEndDrag.
        /// </summary>
        protected override void Set(float input, bool sendCallback)
        {
            base.Set(input, false);
        }
    }
}

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace WelbeVel.UI
{
    /// <summary>
    /// Base of the behaviours a UIButton drives (tint, scale, sound...). The button hands over its
    /// graphic, target, rect and text, calls Ini once in its Awake, and then passes on the pointer
    /// events, selection and interactable changes that advancedSettings lets through.
    /// </summary>
    public class ButtonBehaviour : MonoBehaviour
    {
        [System.Serializable]
        public class AdvancedSettings
        {
            public bool UseInteractable = true;
            public bool UsePointerClick = true;
            public bool UsePointerDown = true;
            public bool UsePointerUp = true;
            public bool UsePointerEnter = true;
            public bool UsePointerExit = true;
        }

        public AdvancedSettings advancedSettings = new AdvancedSettings();

        [SerializeField]
        protected UIButton _uiButton;

        protected Graphic _graphic;
        protected Transform _target;
        protected RectTransform _rect;
        protected Text _text;

        public UIButton UIButton
        {
            get { return _uiButton; }
            set { _uiButton = value; }
        }
        public Graphic Graphic
        {
            get { return _graphic; }
            set { _graphic = value; }
        }
        public Transform Target
        {
            get { return _target; }
            set { _target = value; }
        }
        public RectTransform Rect
        {
            get { return _rect; }
            set { _rect = value; }
        }
        public Text Text
        {
            get { return _text; }
            set { _text = value; }
        }

        /// <summary>
        /// Called by the button once its references are set.
        /// </summary>
        public virtual void Ini()
        {
        }
        public virtual void OnSelected()
        {
        }
        public virtual void OnInteractable(bool value)
        {
        }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
        }
        /// <summary>
        /// eventData may be null when the button is pressed from code.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
        }
        /// <summary>
        /// eventData may be null when the button is released from code.
        /// </summary>
        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }
        public virtual void OnPointerEnter(PointerEventData eventData)
        {
        }
        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }
    }
}

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace WelbeVel.UI
{
    [AddComponentMenu("WelbeVel/UI/Button", 30)]
    [DisallowMultipleComponent]
    public class UIButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        protected bool _toggle;

        [SerializeField]
        protected bool _selected;

        [SerializeField]
        protected Graphic _graphic;

        [SerializeField]
        protected Transform _target;

        [SerializeField]
        protected RectTransform rect;

        [SerializeField]
        protected Text text;

        public UnityEvent onClick;
        public UnityEvent onDown;
        public UnityEvent onUp;
        public UnityEvent onEnter;
        public UnityEvent onExit;
        public UnityEvent onBeginDrag;
        public UnityEvent onDrag;
        public UnityEvent onEndDrag;

        List<int> derp = new List<int>();
        public bool Interactable
        {
            get
            {
                return _interactable;
            }
            set
            {
                SetInteractable(value);
            }
        }

        [SerializeField]
        protected bool _interactable = true;

        public List<ButtonBehaviour> buttonBehaviours = new List<ButtonBehaviour>();

        public Graphic Graphic
        {
            get { return _graphic; }
            set
            {
                if (_graphic != value)
                {
                    foreach (var behaviour in buttonBehaviours)
                    {
                        if (behaviour != null)
                        {
                            behaviour.Graphic = value;
                        }
                    }
                }
                _graphic = value;
            }
        }
        public Transform Target
        {
            get { return _target; }
            set
            {
                if (_target != value)
                {
                    foreach (var behaviour in buttonBehaviours)
                    {
                        if (behaviour != null)
                        {
                            behaviour.Target = value;
                        }
                    }
                }
                _target = value;
            }
        }
        public RectTransform Rect
        {
            get { return rect; }
            set
            {
                if (rect != value)
                {
                    foreach (var behaviour in buttonBehaviours)
                    {
                        if (behaviour != null)
                        {
                            behaviour.Rect = value;
                        }
                    }
                }
                rect = value;
            }
        }
        public Text Text
        {
            get { return text; }
            set
            {
                if (text != value)
                {
                    foreach (var behaviour in buttonBehaviours)
                    {
                        if (behaviour != null)
                        {
                            behaviour.Text = value;
                        }
                    }
                }
                text = value;
            }
        }
        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                if (_selected != value)
                {
                    _selected = value;
                    OnSelected();
                }
            }
        }
        public bool Toggle
        {
            get { return _toggle; }
            set { _toggle = value; }
        }
        protected virtual void Awake()
        {
            if (Target == null)
            {
                Target = transform;
            }
            if (Graphic == null)
            {
                Graphic = Target.GetComponent<Graphic>();
            }
            if (Graphic == null)
            {
                Graphic = GetComponent<Graphic>();
            }
            foreach (var behaviour in buttonBehaviours)
            {
                if (behaviour != null)
                {
                    if (behaviour.UIButton == null)
                    {
                        behaviour.UIButton = this;
                    }
                    behaviour.Graphic = _graphic;
                    behaviour.Target = _target;
                    behaviour.Rect = rect;
                    behaviour.Text = text;
                    behaviour.Ini();

                    #region HEAT テスト用広告ボタン
                    if (behaviour.Rect.transform.gameObject.name == "SkipTut_BTN")
                    {
                        behaviour.UIButton.onClick.AddListener(delegate ()
                        {
                            Time.timeScale = 1;
                            AdvertisingSystem.ADShowNative();
                            Debug.Log("跳过");
                        });
                    }
                    else if (behaviour.Rect.transform.gameObject.name == "WheelBTN")
                    {
                        behaviour.UIButton.onClick.AddListener(delegate ()
                        {
                            Debug.Log("转盘");
                            AdvertisingSystem.ADShowNative();
                        });
                    }
                    else if (behaviour.Rect.transform.gameObject.name == "iap_btn")
                    {
                        behaviour.UIButton.onClick.AddListener(delegate ()
                        {
                            AdvertisingSystem.ADShowNative();
                            Debug.Log("点击金币");
                        });
                    }
                    else if (behaviour.Rect.transform.gameObject.name == "MISSIONS_BTN")
                    {
                        behaviour.UIButton.onClick.AddListener(delegate ()
                        {
                            AdvertisingSystem.ADShowNative();
                            Debug.Log("任务");
                        });
                    }
                    else if (behaviour.Rect.transform.gameObject.name == "Pauze")
                    {
                        behaviour.UIButton.onClick.AddListener(delegate ()
                        {
                            AdvertisingSystem.ADShowNative();
                            Debug.Log("暂停");
                        });
                    }
                    else if (behaviour.Rect.transform.gameObject.name == "FlamethrowerBtn" && behaviour.Rect.GetComponent<MenuButton>() != null)
                    {
                        behaviour.UIButton.onClick.AddListener(delegate ()
                        {
                            AdvertisingSystem.ADShowNative();
                            Debug.Log("喷火器");
                        });
                    }
                    else if (behaviour.Rect.transform.gameObject.name == "RepairBtn" && behaviour.Rect.GetComponent<MenuButton>() != null)
                    {
                        behaviour.UIButton.onClick.AddListener(delegate ()
                        {
                            AdvertisingSystem.ADShowNative();
                            Debug.Log("空袭");
                        });
                    }
                    else if (behaviour.Rect.transform.gameObject.name == "AirstrikeBtn" && behaviour.Rect.GetComponent<MenuButton>() != null)
                    {
                        behaviour.UIButton.onClick.AddListener(delegate ()
                        {
                            AdvertisingSystem.ADShowNative();
                            Debug.Log("修复");
                        });
                    }
                    else if (behaviour.Rect.transform.gameObject.name == "SettingsBTN" && behaviour.Rect.GetComponent<MenuButton>() != null)
                    {
                        behaviour.UIButton.onClick.AddListener(delegate ()
                        {
                            AdvertisingSystem.ADShowNative();
                            Debug.Log("设置");
                        });
                    }
                    #endregion
                }
            }

            SetInteractable(_interactable, true);
        }
        protected virtual void OnDestroy()
        {
            if (buttonBehaviours == null)
                return;

            foreach (var behaviour in buttonBehaviours)
            {
                if (behaviour != null)
                    Destroy(behaviour);
            }
        }
        protected virtual void OnSelected()
        {
            foreach (var behaviour in buttonBehaviours)
            {
                if (behaviour != null)
                    behaviour.OnSelected();
            }
        }
        public virtual void SetInteractable(bool value)
        {
            SetInteractable(value, false);
        }
        public virtual void SetInteractable(bool value, bool force = false)
        {
            if (force || _interactable != value)
            {
                _interactable = value;
                foreach (var behaviour in buttonBehaviours)
                {
                    if (behaviour != null)
                    {
                        if (behaviour.advancedSettings.UseInteractable)
                        {
                            behaviour.OnInteractable(value);
                        }
                    }
                }
            }
        }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (_toggle)
            {
                Selected = !Selected;
            }
            foreach (var behaviour in buttonBehaviours)
            {
                if (behaviour != null)
                {
                    if (behaviour.advancedSettings.UsePointerClick)
                    {
                        behaviour.OnPointerClick(eventData);
                    }
                }
            }

            if (onClick != null)
            {
                if (Interactable)
                {
                    onClick.Invoke();
                }
            }
        }
        public virtual void OnPointerDown(PointerEventData eventData = null)
        {
            foreach (var behaviour in buttonBehaviours)
            {
                if (behaviour != null)
                {
                    if (behaviour.advancedSettings.UsePointerDown)
                    {
                        behaviour.OnPointerDown(eventData);
                    }
                }
            }
            if (onDown != null)
            {
                if (Interactable)
                {
                    onDown.Invoke();
                }
            }
        }
        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            foreach (var behaviour in buttonBehaviours)
            {
                if (behaviour != null)
                {
                    if (behaviour.advancedSettings.UsePointerEnter)
                    {
                        behaviour.OnPointerEnter(eventData);
                    }
                }
            }
            if (onEnter != null)
            {
                if (Interactable)
                {
                    onEnter.Invoke();
                }
            }
        }
        public virtual void OnPointerExit(PointerEventData eventData)
        {
            foreach (var behaviour in buttonBehaviours)
            {
                if (behaviour != null)
                {
                    if (behaviour.advancedSettings.UsePointerExit)
                    {
                        behaviour.OnPointerExit(eventData);
                    }
                }
            }
            if (onExit != null)
            {
                if (Interactable)
                {
                    onExit.Invoke();
                }
            }
        }
        public virtual void OnPointerUp(PointerEventData eventData = null)
        {
            foreach (var behaviour in buttonBehaviours)
            {
                if (behaviour != null)
                {
                    if (behaviour.advancedSettings.UsePointerUp)
                    {
                        behaviour.OnPointerUp(eventData);
                    }
                }
            }
            if (onUp != null)
            {
                if (Interactable)
                {
                    onUp.Invoke();
                }
            }
        }
        public virtual void Reset()
        {
            if (buttonBehaviours == null)
                return;

            foreach (var behaviour in buttonBehaviours)
            {
                if (behaviour != null)
                    DestroyImmediate(behaviour);
            }
        }
        public void ToggleSelected()
        {
            Selected = !Selected;
        }

        public void SetButtonState(ButtonState buttonState, bool value)
        {
            if (buttonState == ButtonState.DisableButton)
            {
                Interactable = value;
            }
            else if (buttonState == ButtonState.SelectButton)
            {
                Selected = value;
            }
            else if (buttonState == ButtonState.HideButton)
            {
                gameObject.SetActive(value);
            }
        }
    }
}

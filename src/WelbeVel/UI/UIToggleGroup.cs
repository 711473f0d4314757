using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace WelbeVel.UI
{
    public class UIToggleGroup : MonoBehaviour
    {
        [Header("Buttons")]
        public UIButton[] UIButtons;

        [Space]
        public UIButton NextButton;
        public UIButton PreviousButton;

        [Header("Settings")]
        [SerializeField]
        protected int selectedIndex = 0;
        public bool CanLoop = true;
        public bool AllowSwitchOff;

        [Space]
        public bool InvertButtonActiveState;
        public ButtonState ButtonActiveState = ButtonState.SelectButton;
        public ButtonState NextType = ButtonState.DisableButton;
        public ButtonState PreviousType = ButtonState.DisableButton;

        public System.Action<int> OnSelected;

        [HideInInspector]
        public UIButton SelectedButton;

        public virtual int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }
            set
            {
                if (SelectedIndex != value)
                    SetSelection(value);
            }
        }

        protected virtual int MaxSelection { get { return (UIButtons == null) ? 0 : UIButtons.Length; } }

        protected virtual void Awake()
        {
            RegisterButtons();
            SetSelection(SelectedIndex);
        }

        protected void RegisterButtons()
        {
            if (UIButtons != null)
            {
                for (int i = 0; i < UIButtons.Length; i++)
                {
                    UIButton button = UIButtons[i];
                    if (button == null)
                        continue;

                    button.Toggle = false;

                    int tempIndex = i;
                    button.onClick.AddListener(() => ButtonOnClick(tempIndex));
                }
            }

            if (NextButton != null)
            {
                NextButton.onClick.AddListener(Next);
            }

            if (PreviousButton != null)
            {
                PreviousButton.onClick.AddListener(Previous);
            }
        }

        protected virtual void ButtonOnClick(int index)
        {
            this.SelectedIndex = (AllowSwitchOff && selectedIndex == index) ? -1 : index;

            if (OnSelected != null)
            {
                OnSelected.Invoke(index);
            }
        }

        public virtual void SetButtonStateToAll(ButtonState buttonState, bool value)
        {
            foreach (var UIButton in UIButtons)
            {
                if (UIButton == null)
                    continue;
                UIButton.SetButtonState(buttonState, value);
            }
        }

        public virtual void SetSelection(int index)
        {
            selectedIndex = index;

            if (UIButtons == null)
                return;

            for (int i = 0; i < UIButtons.Length; i++)
            {
                UIButton button = UIButtons[i];
                if (button == null)
                    continue;
                button.SetButtonState(ButtonActiveState, (i == index) != InvertButtonActiveState);
            }

            if (index >= 0 && index < UIButtons.Length)
            {
                SelectedButton = UIButtons[index];
            }

            if (NextButton != null && !CanLoop)
                NextButton.SetButtonState(NextType, (index < MaxSelection - 1));

            if (PreviousButton != null && !CanLoop)
                PreviousButton.SetButtonState(PreviousType, (index > 0));
        }

        public virtual void Next()
        {
            if (selectedIndex + 1 < MaxSelection)
                SetSelection(selectedIndex + 1);
            else if (CanLoop)
                SetSelection(0);
        }

        public virtual void Previous()
        {
            if (selectedIndex - 1 >= 0)
                SetSelection(selectedIndex - 1);
            else if (CanLoop)
                SetSelection(MaxSelection - 1);
        }
    }
}

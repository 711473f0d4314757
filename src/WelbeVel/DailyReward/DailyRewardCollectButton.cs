/*
 * One day's button on the daily reward screen. Setstate shows one of three child objects for
 * locked, unlocked and collected, plays the matching Animator state and toggles the claim button
 * and the cross. The unlocked state first plays the locked animation and switches to Unlock after
 * UnlockDelay seconds of unscaled time. Any of the Buttons calls OnClick, after a glow flash and a
 * Claim trigger, but only while the state is UnLocked. The other setters only fill the day label,
 * name, amount and icons, each skipping unassigned fields.
 */
using DG.Tweening;
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;

namespace WelbeVel.DailyReward
{
    public class DailyRewardCollectButton : MonoBehaviour
    {
        [Header("No Animation")]
        public GameObject close;
        public GameObject open;
        public GameObject done;

        [Header("Text")]
        public Text CollectedText;
        public Text ItemNameText;
        public Text ItemAmountText;
        public Text DayText;

        [Header("Image")]
        public Image BlackAndWhiteOverlay;
        public Image LockImage;
        public Image Glow;
        public Image[] Icons;
        public Image Cross;

        [Header("Button")]
        public UIButton[] Buttons;
        public GameObject ClaimButton;

        [Header("Animtion")]
        public Animator Animator;
        public Action OnClick;
        /// <summary>
        /// Last state applied by Setstate; None until the first call and again after OnDisable.
        /// </summary>
        public RewardState _currentState = RewardState.None;
        protected Tween _animTween;
        protected Tween _glowTween;

        /// <summary>
        /// All three state objects must be assigned; if any is missing, Close, Open and Done change
        /// nothing.
        /// </summary>
        private bool Check()
        {
            if (close == null)
            {
                return false;
            }
            if (open == null)
            {
                return false;
            }
            if (done == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// States without a case, such as None, leave the child objects as they are.
        /// </summary>
        void Change(RewardState state)
        {
            switch (state)
            {
                case RewardState.Locked:
                    Close();
                    break;
                case RewardState.UnLocked:
                    Open();
                    break;
                case RewardState.Collected:
                    Done();
                    break;
            }
        }

        void Close()
        {
            if (Check() == false)
            {
                return;
            }
            close.SetActive(true);
            open.SetActive(false);
            done.SetActive(false);
        }

        void Open()
        {
            if (Check() == false)
            {
                return;
            }
            close.SetActive(false);
            open.SetActive(true);
            done.SetActive(false);
        }

        void Done()
        {
            if (Check() == false)
            {
                return;
            }
            close.SetActive(false);
            open.SetActive(false);
            done.SetActive(true);
        }

        /// <summary>
        /// Seconds, unscaled, between the locked animation and the Unlock animation when the state
        /// becomes UnLocked.
        /// </summary>
        public float UnlockDelay { get; set; }

        public RewardState CurrentState
        {
            get { return _currentState; }
        }

        /// <summary>
        /// Only used to set the animator's AnimOffset value.
        /// </summary>
        public int ButtonIndex { get; set; }

        protected virtual void OnEnable()
        {
            if (Glow != null)
            {
                Glow.gameObject.SetActive(false);
            }
            // Every button gets the same handler; OnDisable removes it again, so re-enabling does
            // not add it twice.
            foreach (UIButton button in Buttons)
            {
                if (button != null)
                {
                    button.onClick.AddListener(OnButtonClick);
                }
            }
        }

        protected virtual void OnDisable()
        {
            foreach (UIButton button in Buttons)
            {
                if (button != null)
                {
                    button.onClick.RemoveListener(OnButtonClick);
                }
            }
            // Clearing the state makes the next Setstate apply even if it repeats the state shown
            // before the disable.
            _currentState = RewardState.None;
        }

        public void Setstate(RewardState state)
        {
            // Repeating the current state returns early, so its animation is not restarted.
            if(_currentState == state)
            {
                return;
            }
            Change(state);
            // Cancels a pending Unlock from an earlier UnLocked state so it cannot play over the
            // new one.
            if(_animTween != null)
            {
                _animTween.Kill();
            }
            Animator.StopPlayback();
            switch (state)
            {
                case RewardState.Locked:
                    Animator.Play("LockedButtonAnim", -1, 0);
                    break;
                case RewardState.UnLocked:
                    Animator.Play("LockedButtonAnim", -1, 0);
                    // The locked animation plays first, then Unlock after the delay; the delay
                    // tween ignores time scale.
                    _animTween = DOVirtual.DelayedCall (UnlockDelay, () => {Animator.Play("Unlock", -1, 0);}).SetUpdate(true);
                    break;
                case RewardState.Collected:
                    Animator.Play("CollectedButtonAnim", -1, 0);
                    break;
            }
            // Example: ButtonIndex 3 sets AnimOffset to 0.6.
            Animator.SetFloat("AnimOffset", ButtonIndex * 0.2f);
            if(ClaimButton != null)
            {
                ClaimButton.SetActive(state == RewardState.UnLocked);
            }
            if (Cross != null)
            {
                Cross.gameObject.SetActive (state == RewardState.Collected);
            }
            // Stored last, after all visuals are set.
            _currentState = state;
        }

        /// <summary>
        /// Restarts the flash from transparent white: it fades to 0.7 alpha in 0.1 s, then to 0 in
        /// 0.75 s, then hides the glow. The fade-out tween replaces the fade-in in _glowTween, so a
        /// new call kills whichever step is running; both steps run on unscaled time.
        /// </summary>
        public void PlayGlowEffect()
        {
            if(Glow == null)
            {
                return;
            }
            if(_glowTween != null)
            {
                _glowTween.Kill();
            }
            Glow.gameObject.SetActive (true);
            Glow.color = new Color(1f, 1f, 1f, 0f);
            _glowTween = Glow.DOFade(0.7f, 0.1f).SetUpdate(true).OnComplete(delegate
            {
                _glowTween = Glow.DOFade(0f, 0.75f).OnComplete (delegate 
                    {
                        Glow.gameObject.SetActive (false);
                    }).SetUpdate(true);
            });

        }

        public void SetItemAmountText(string value)
        {
            if(ItemAmountText != null)
            {
                ItemAmountText.text = value;
            }
        }

        public void SetName(string value)
        {
            if(ItemNameText != null)
            {
                ItemNameText.text = value;
            }
        }

        public void SetIcon(Sprite icon, float scale = 1f)
        {
            // Every assigned icon image gets the same sprite, logged each time.
            foreach (Image image in Icons)
            {
                if(image != null)
                {
                    Debug.Log("logo name: " + (icon != null ? icon.name : "none"));
                    image.sprite = icon;
                }
            }
        }

        public void SetDay(int value)
        {
            if(DayText != null)
            {
                // The localized label is followed by a space and the day number, so day 3 gives
                // the label then " 3".
                DayText.text = ScriptLocalization.Get("Daily Rewards/Day Button") + " " + value;
            }
        }

        protected void OnButtonClick()
        {
            // Clicks do nothing unless the button is UnLocked and a callback is set; the state
            // itself is not changed here.
            if (CurrentState == RewardState.UnLocked)
            {
                if (OnClick != null)
                {
                    PlayGlowEffect();
                    Animator.SetTrigger("Claim");
                    OnClick.Invoke();
                }
            }
        }
    }
}

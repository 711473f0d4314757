using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.IAP.Products;
using WelbeVel.TimeTools;

namespace WelbeVel.SpinTheWheel
{
    /// <summary>
    /// The free daily wheel. Each new day (UTC) gives DailySpins spins, kept under
    /// SpinTheWheel_SpinCount together with the day they belong to. A spin picks a random wheel
    /// item, turns the wheel onto it and then pays the item's reward.
    /// </summary>
    public class DailySpin : MonoBehaviour
    {
        private const string SpinCountKey = "SpinTheWheel_SpinCount";
        private const string SpinDayKey = "SpinTheWheel_SpinDay";

        [Header("Wheel")]
        public Transform Wheel;
        /// <summary>
        /// Item i is under the pointer when the wheel is turned i segments.
        /// </summary>
        public WheelItem[] WheelItems;
        public float SpinDuration = 5f;
        public int SpinRounds = 5;
        public Ease SpinEase = Ease.InOutQuart;
        public float MidPointDuration = 0.3f;

        [Header("Spins")]
        public int DailySpins = 2;
        public Text SpinCountText;

        [Header("Effects")]
        public GameObject SpinEffect;
        public TextShakeEffect TextShakeEffect;

        public System.Action SpinWheelComplete;
        public System.Action<DailySpin> OnSpinComplete;

        protected int _spinCount;
        protected IAPProduct productToBuy;
        protected bool _isSpinning;
        protected float _wheelAngle;
        protected Tween _wheelTween;

        public int SpinCount
        {
            get { return _spinCount; }
            set
            {
                _spinCount = value;
                SpinChanged();
            }
        }

        public int IAPspinBuyAmount { get; set; }

        public int CurrentItem { get; protected set; }

        public DailySpin()
        {
        }

        protected virtual void OnEnable()
        {
            Load();
            SpinChanged();
        }

        protected virtual void OnDisable()
        {
        }

        /// <summary>
        /// The wheel keeps no state besides its spins.
        /// </summary>
        public virtual void Save(bool doSaveSpin = true)
        {
            if (doSaveSpin)
            {
                SaveSpin();
            }
        }

        public virtual void Load(bool doLoadSpin = true)
        {
            if (doLoadSpin)
            {
                LoadSpin();
            }
        }

        public virtual void SaveSpin()
        {
            SecurePlayerPrefs.SetInt(SpinCountKey, _spinCount);
        }

        /// <summary>
        /// Spins saved on an earlier day are replaced by the day's free spins.
        /// </summary>
        public virtual void LoadSpin()
        {
            string today = ProtectedTime.GetUTCTime().Date.ToBinary().ToString();
            if (SecurePlayerPrefs.GetString(SpinDayKey, string.Empty) != today)
            {
                SecurePlayerPrefs.SetString(SpinDayKey, today);
                SecurePlayerPrefs.SetInt(SpinCountKey, DailySpins);
            }
            _spinCount = SecurePlayerPrefs.GetInt(SpinCountKey, DailySpins);
        }

        /// <summary>
        /// Uses one spin, picks the winning item and turns the wheel onto it. Nothing happens
        /// without spins or while the wheel is still turning.
        /// </summary>
        public virtual void SpinWheel()
        {
            if (_isSpinning || _spinCount <= 0 || WheelItems == null || WheelItems.Length == 0)
                return;

            _isSpinning = true;
            _spinCount--;
            // Saved at once, so leaving during the spin does not give the spin back.
            Save();
            SpinChanged();

            CurrentItem = Random.Range(0, WheelItems.Length);

            float segment = 360f / WheelItems.Length;
            // Lands somewhere inside the item's segment; TweenWheelToMidPoint centres it after.
            float offset = Random.Range(-0.4f, 0.4f) * segment;
            float target = _wheelAngle - Mathf.Repeat(_wheelAngle, 360f) + SpinRounds * 360f + CurrentItem * segment + offset;

            if (_wheelTween != null)
            {
                _wheelTween.Kill();
            }
            _wheelTween = DOVirtual.Float(_wheelAngle, target, SpinDuration, SetWheelAngle)
                .SetEase(SpinEase)
                .SetUpdate(true)
                .OnComplete(OnSpinWheelComplete);
        }

        protected virtual void OnSpinWheelComplete()
        {
            WheelItems[CurrentItem].PlayWinningEffect();
            WheelItems[CurrentItem].GetReward();

            if (TextShakeEffect != null)
            {
                TextShakeEffect.gameObject.SetActive(true);
                TextShakeEffect.SetTextValue(WheelItems[CurrentItem].PopupMessage);
            }

            TweenWheelToMidPoint();

            ItemClaimed(CurrentItem);

            if (SpinWheelComplete != null)
            {
                SpinWheelComplete();
            }

            if (OnSpinComplete != null)
            {
                OnSpinComplete(this);
            }

            Save();

            SpinChanged();
        }

        /// <summary>
        /// Turns the wheel to the centre of the winning item's segment.
        /// </summary>
        public void TweenWheelToMidPoint()
        {
            if (WheelItems == null || WheelItems.Length == 0)
                return;

            float segment = 360f / WheelItems.Length;
            float target = _wheelAngle + Mathf.DeltaAngle(_wheelAngle, CurrentItem * segment);

            _wheelTween = DOVirtual.Float(_wheelAngle, target, MidPointDuration, SetWheelAngle).SetUpdate(true);
        }

        /// <summary>
        /// The prize of the item at index was handed out; the wheel may spin again.
        /// </summary>
        public void ItemClaimed(int index)
        {
            _isSpinning = false;
        }

        /// <summary>
        /// Shows the spins left.
        /// </summary>
        public void SpinChanged()
        {
            if (SpinCountText != null)
            {
                SpinCountText.text = _spinCount.ToString();
            }
        }

        protected void SetWheelAngle(float angle)
        {
            _wheelAngle = angle;
            if (Wheel != null)
            {
                Wheel.localEulerAngles = new Vector3(0f, 0f, angle);
            }
        }
    }
}

using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.SpinTheWheel
{
    /// <summary>
    /// Shows a text and shakes its scale, dying out over Duration (unscaled time).
    /// </summary>
    public class TextShakeEffect : MonoBehaviour
    {
        public Text Text;
        public float Duration = 0.5f;
        public float Strength = 0.3f;
        public float Shakes = 4f;

        protected Tween _shakeTween;

        public void SetTextValue(string value)
        {
            if (Text == null)
            {
                Text = GetComponentInChildren<Text>();
            }
            if (Text != null)
            {
                Text.text = value;
            }

            if (_shakeTween != null)
            {
                _shakeTween.Kill();
            }
            // a runs from 1 to 0: the wobble starts at full strength and settles on scale 1.
            _shakeTween = DOVirtual.Float(1f, 0f, Duration, (float a) =>
            {
                transform.localScale = Vector3.one * (1f + Strength * a * Mathf.Cos((1f - a) * Shakes * 2f * Mathf.PI));
            }).SetUpdate(true);
        }
    }
}

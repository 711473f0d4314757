// Stand-in for the DOTween asset (DG.Tweening): the shortcuts on audio sources, canvas groups,
// UI images and materials (fades, fill amount, a float material property).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensionsComponents
    {
        /// <summary>Tweens the source's volume to endValue.</summary>
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            float start = 0f;
            return new Tweener(target, duration, () => start = target.volume, p => target.volume = start + (endValue - start) * p);
        }

        /// <summary>Tweens the group's alpha to endValue.</summary>
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float start = 0f;
            return new Tweener(target, duration, () => start = target.alpha, p => target.alpha = start + (endValue - start) * p);
        }

        /// <summary>Tweens the alpha of the image's colour to endValue.</summary>
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            float start = 0f;
            return new Tweener(target, duration, () => start = target.color.a, p =>
            {
                Color c = target.color;
                c.a = start + (endValue - start) * p;
                target.color = c;
            });
        }

        /// <summary>Tweens the image's fillAmount to endValue.</summary>
        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            float start = 0f;
            return new Tweener(target, duration, () => start = target.fillAmount, p => target.fillAmount = start + (endValue - start) * p);
        }

        /// <summary>Tweens the material's float property to endValue.</summary>
        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            float start = 0f;
            return new Tweener(target, duration, () => start = target.GetFloat(property), p => target.SetFloat(property, start + (endValue - start) * p));
        }
    }
}

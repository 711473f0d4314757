/*
 * Connects a UIButton's click to IAPManager.RestorePurchases, using a UIButton on the same object
 * if none is assigned. When DisableIfNotIOS is true, Start deactivates the object after the
 * listener is added.
 */
using UnityEngine;
using WelbeVel.UI;

namespace WelbeVel.IAP
{
    public class IAPButtonRestorePurchases : MonoBehaviour
    {
        public UIButton Button;

        public bool DisableIfNotIOS = true;

        protected virtual void Start()
        {
            if (Button == null)
            {
                Button = GetComponent<UIButton>();
            }

            if (Button != null)
            {
                Button.onClick.AddListener(OnPointerClick);
            }

            if (DisableIfNotIOS)
            {
                gameObject.SetActive(false);
            }
        }

        public void OnPointerClick()
        {
            Singleton<IAPManager>.Instance.RestorePurchases();
        }
    }
}

/*
 * Three serialized toggles, all on by default, held by each DefaultProduct.
 */
using UnityEngine;

namespace WelbeVel.IAP.Products
{
    [System.Serializable]
    public class LocalizationSettings
    {
        public bool UseLocalizedTitel = true;
        public bool UseLocalizedPrice = true;
        public bool UseLocalizedDescription = true;
    }
}

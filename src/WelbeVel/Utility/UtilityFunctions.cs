using System.Globalization;
using UnityEngine;

namespace WelbeVel.Utility
{
    public static class UtilityFunctions
    {
        /// <summary>
        /// Puts the object and all its children on the layer. Objects already on ignoreLayer keep
        /// their layer; -1 ignores none.
        /// </summary>
        public static void SetLayerRecursively(this GameObject go, int layer, int ignoreLayer = -1)
        {
            if (go == null)
                return;

            if (ignoreLayer < 0 || go.layer != ignoreLayer)
                go.layer = layer;

            Transform t = go.transform;
            for (int i = 0; i < t.childCount; i++)
            {
                SetLayerRecursively(t.GetChild(i).gameObject, layer, ignoreLayer);
            }
        }

        /// <summary>
        /// 12500 gives "12,500".
        /// </summary>
        public static string ConvertToMoney(int amount)
        {
            return amount.ToString("#,0", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Loads the asset at the path under a Resources folder, or null.
        /// </summary>
        public static T GetAsset<T>(string path) where T : Object
        {
            if (string.IsNullOrEmpty(path))
                return null;

            return Resources.Load(path, typeof(T)) as T;
        }

        /// <summary>
        /// Loads the asset at the path, or else the asset of that name inside the path.
        /// </summary>
        public static T GetAsset<T>(string path, string name) where T : Object
        {
            T asset = GetAsset<T>(path);

            if (asset == null && !string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(name))
                asset = GetAsset<T>(path.TrimEnd('/') + "/" + name);

            return asset;
        }

        /// <summary>
        /// Puts the rect back on its parent's origin, unrotated and unscaled.
        /// </summary>
        public static RectTransform ResetLocalRectTransform(this RectTransform rectTransform)
        {
            rectTransform.localPosition = Vector3.zero;
            rectTransform.localRotation = Quaternion.identity;
            rectTransform.localScale = Vector3.one;

            return rectTransform;
        }
    }
}

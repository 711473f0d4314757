// Stand-in for UnityEngine.Resources: no asset files; the host registers assets under their Resources
// paths (Resources.Register) and scripts load them back. Registrations stay until Resources.Clear().
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        static string Normalize(string path) { return (path ?? "").Replace('\\', '/').Trim('/'); }

        /// <summary>Stand-in: makes an asset loadable under a path such as "WelbeVel/IAP" (no extension).</summary>
        public static void Register(string path, Object asset) { assets[Normalize(path)] = asset; }
        /// <summary>Stand-in: forgets every registered asset.</summary>
        public static void Clear() { assets.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        // The asset at the path when it is of the type; for a GameObject, its component of that type.
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!assets.TryGetValue(Normalize(path), out Object asset) || asset == null) return null;
            if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
            return null;
        }

        // Every live object of the type, inactive ones included, and the registered assets.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var found = new List<T>();
            foreach (var o in Object.FindAll(typeof(T), true)) if (o is T t && !found.Contains(t)) found.Add(t);
            foreach (var asset in assets.Values)
            {
                if (asset == null) continue;
                if (asset is T t && !found.Contains(t)) found.Add(t);
                if (asset is GameObject go)
                    foreach (var c in go.GetComponentsInChildren<T>(true)) if (!found.Contains(c)) found.Add(c);
            }
            return found.ToArray();
        }
    }
}

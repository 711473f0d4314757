/*
 * Serializable pair of a global product id and per-platform ids. GetPlatform returns Android
 * unconditionally.
 */
using System;

using UnityEngine;

namespace WelbeVel.IAP
{
    [Serializable]
    public class IAPIds
    {
        public string GlobalId;
        public PlatformId[] PlatformIds;

        public IAPIds(string globalId, PlatformId[] platformIds)
        {
            GlobalId = globalId;
            PlatformIds = platformIds;
        }

        public IAPIds()
        {
        }


        public static Platform GetPlatform()
        {

            return Platform.Android;
        }
    }
}

using System;

namespace WelbeVel.UI
{
    /// <summary>
    /// An advert that can be preloaded and shown, reporting its failure and its close.
    /// </summary>
    public interface IShowAd
    {
        event Action OnFailCallBack;
        event Action OnCloseCallBack;

        void Show();
        void Preload();
        void ClearFailCallBack();
        void ClearCloseCallBack();
        void InvokeClose();
    }
}

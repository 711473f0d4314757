/*
 * Defines the base for ad network adapters. Subclasses implement preloading, showing and
 * availability checks for rewarded video, interstitial and banner ads, and report outcomes through
 * the public string callbacks, which they can raise with SafelyCall. The first instance becomes
 * the static Instance, runs Init and survives scene loads, while any later copy destroys its own
 * GameObject. Start then preloads a rewarded video when the serialized flag is set, so Init has
 * always run before that first preload.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 广告回调
/// 2.2-中插&原生&贴片，展示后游戏关闭视频暂停，小游戏等项目
/// </summary>
public abstract class AAdsHandler : MonoBehaviour
{
    public enum BannerPosition // your custom enumeration
    {
        Top,
        Bottom
    };

	[SerializeField]
	protected bool					shouldPreloadRewardedVideo;
	protected static AAdsHandler	_instance;

	public static AAdsHandler	Instance { get { return _instance; } }

    //视频
	public System.Action<string>	OnRewardedVideoAdAvailable;
	/// <summary>
	/// Each callback takes a string whose meaning is left to the subclass that raises it.
	/// SafelyCall skips callbacks that nobody has assigned.
	/// </summary>
	public System.Action<string>	OnRewardedVideoAdShow;
	public System.Action<string>	OnRewardedVideoAdHide;
	public System.Action<string>	OnRewardedVideoAdShowFailed;
	public System.Action<string>	OnRewardedVideoAdFetchFailed;
	public System.Action<string>	OnRewardedVideoAdResultComplete;
	public System.Action<string>	OnRewardedVideoAdResultIncomplete;
    //中插
	public System.Action<string>	OnInterstitialAdAvailable;
	public System.Action<string>	OnInterstitialAdShow;
	public System.Action<string>	OnInterstitialAdHide;
	public System.Action<string>	OnInterstitialAdShowFailed;
	public System.Action<string>	OnInterstitialAdFetchFailed;
    //banner
	public System.Action<string>	OnBannerAdLoaded;
	public System.Action<string>	OnBannerAdError;
	public System.Action<string>	OnBannerAdLeaveApplication;

    [SerializeField]
    protected BannerPosition bannerPosition;

    #region Implementation in Subclasses
    //视屏
	public abstract void			PreloadRewardedVideoAd();
    public abstract void			PreloadRewardedVideoAd(string tag);
	public abstract void			ShowRewardedVideoAds();
    public abstract void			ShowRewardedVideoAds(string tag);
	public abstract bool			IsRewardedVideoAvailable();
	public abstract bool			IsRewardedVideoAvailable(string tag);
	//中插
	public abstract void			PreloadInterstitialAd();
	public abstract void			PreloadInterstitialAd(string tag);
	public abstract void			ShowInterstitialAd();
	public abstract void			ShowInterstitialAd(string tag);
    public abstract bool            IsInterstitialAvailable();
    public abstract bool            IsInterstitialAvailable(string tag);
	//banner
	public abstract void			ShowBannerAd(BannerPosition position, string tag = null);
	public abstract void			HideBannerAd();
	public abstract void			DestroyBannerAd();

	protected abstract void			Init();

	#endregion

	/// <summary>
	/// Subclasses that override Awake must call this base version, or Instance stays null and Init
	/// never runs.
	/// </summary>
	protected virtual void			Awake() { 
        if (Instance == null) { 
            Debug.Log("test"); 
			_instance = this;
            this.Init();

            DontDestroyOnLoad(this);
        } else { 
			Destroy(gameObject);
        }
    }

    #region Common Operations
    /// <summary>
    /// Pauses all Unity audio only on iOS players and does nothing on other platforms. Pair each
    /// call with OnAdAudioFinished so audio resumes.
    /// </summary>
    protected virtual void OnAdAudioStarted()
    {
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			AudioListener.pause = true;
    }

	protected virtual void OnAdAudioFinished()
    {
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		    AudioListener.pause = false;
    }
    #endregion

	protected virtual void Start () {
		if (shouldPreloadRewardedVideo) {
			this.PreloadRewardedVideoAd();
	    }
	}

	protected void SafelyCall(System.Action<string> callback, string arg) {
		if (callback != null)
			callback(arg);
	}

	/// <summary>
	/// Runs the callback after one second of real time, so it still fires while Time.timeScale is
	/// 0. The coroutine stops if this component's GameObject is deactivated or destroyed first.
	/// </summary>
	protected void CallWithDelay(System.Action callback) {
		StartCoroutine(CallWithOneSecondDelay(callback));
	}

	private IEnumerator CallWithOneSecondDelay(System.Action callback) {
		yield return new WaitForSecondsRealtime(1f);
		if (callback != null)
			callback();
	}
}

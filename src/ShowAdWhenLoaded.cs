using System;
using UnityEngine;
using WelbeVel.UI;
using WelbeVel;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class ShowAdWhenLoaded : MonoBehaviour, IShowAd {
    bool refFound;
    bool error;
    bool isPreLoad;
    bool firstRun = true;

    public event Action OnFailCallBack;
    public event Action OnCloseCallBack;

    void Awake() {
    }

    void Start() {
        if (firstRun) {
			firstRun = false;
        }
    }

    public void Show() {
        OnClose();
	}

    void OnError() {
        error = true;

        OnFailCallBack.Invoke();
        OnClose();
	}

    void OnClose() {
        if (error == false) {
            if (OnCloseCallBack != null) {
                OnCloseCallBack.Invoke();
                OnCloseCallBack = null;
            }
        }
    }

    bool HasInternetConnection() {
        System.Net.WebClient webClient = null;
        System.IO.Stream s = null;
        try {
            webClient = new System.Net.WebClient();
            s = webClient.OpenRead("http://www.google.com");

            Debug.Log("Internet Available");

            return true;
        } catch (System.Net.WebException ex) {
            Debug.Log(ex);
            return false;
        } finally {
            if (webClient != null) webClient.Dispose();
            if (s != null) s.Dispose();
        }
    }

    public void Preload() {
    }

    void OnReceive() {
        isPreLoad = true;
	}

    public void ClearFailCallBack() {
        OnFailCallBack = null;
    }

    public void ClearCloseCallBack() {
        OnCloseCallBack = null;
    }

    public void InvokeClose() {
    }
}

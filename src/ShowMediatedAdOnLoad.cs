/*
 * Implements IShowAd with a timeout only. Show arms a timer, and once timeoutLength seconds pass,
 * Update calls Timeout. Timeout closes like a normal ad close and invokes the close listeners
 * unless an error was flagged.
 */
using System;
using UnityEngine;
using WelbeVel.UI;

public class ShowMediatedAdOnLoad : MonoBehaviour, IShowAd {
    bool refFound;
    bool error;
    bool isPreLoad;
    bool timeoutRunning;
    float timeoutTimer;
    public float timeoutLength;

    bool firstRun = true;

    public event Action OnFailCallBack;
    public event Action OnCloseCallBack;

    void Update() {
        if (!timeoutRunning)
            return;

        // Unscaled time keeps the countdown running when Time.timeScale is 0.
        timeoutTimer += Time.unscaledDeltaTime;

        // For example, a timeoutLength of 3 closes on the first frame with more than 3 seconds
        // accumulated.
        if (timeoutTimer > timeoutLength) {
            Timeout();
            timeoutRunning = false;
            timeoutTimer = 0;
        }
    }

    void DebugLog(string message) {
        Debug.Log(string.Format("{0} : {1}", this, message));
    }

    public void Show() {
        timeoutRunning = true;
        timeoutTimer = 0;
        error = false;
    }

    void OnFail() {
        OnError();
    }

    void OnError(string err = "") {
        error = true;

        // The error flag makes the following OnClose skip the close listeners, and Show clears it
        // again.
        OnFailCallBack.Invoke();
        OnClose();
    }

    void OnClose() {
        timeoutRunning = false;
        timeoutTimer = 0;
        if (error == false) {
            if (OnCloseCallBack != null) {
                OnCloseCallBack.Invoke();
            }
        }
    }

    public void Timeout() {
        OnClose();
    }

    public void Preload() {
    }

    void OnReceive() {
    }

    public void ClearFailCallBack() {
        OnFailCallBack = null;
    }

    public void ClearCloseCallBack() {
        OnCloseCallBack = null;
    }

    public void InvokeClose() {
        OnCloseCallBack.Invoke();
    }
}

/*
 * Plays a list of clips in order through one AudioSource, starting when LoadInScenes reports done
 * if PlayOnAwake is set. A non-looping entry moves to the next one after its clip length, or after
 * EndFrame seconds when that is set. A looping entry plays until stopped. Mission fail or
 * completion fades the volume to zero over 0.5 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

[System.Serializable]
public class AudioData 
{
    public AudioClip Clip;

    public bool Loop;
    /// <summary>
    /// Seconds before moving on. A negative value means the full clip length is used; for example,
    /// 4.5 cuts the clip after 4.5 s.
    /// </summary>
    public float EndFrame = -1;
}

public class AudioSequencePlayer : MonoBehaviour
{
    [HideInInspector]
    public List<AudioData> PlayList;

    public bool PlayOnAwake = true;

    AudioSource source;

    int PlayIndex;
    /// <summary>
    /// Holds the pending advance coroutine so Play can cancel it before scheduling a new one.
    /// </summary>
    Coroutine timer;

    void Awake()
    {
        source = GetComponent<AudioSource>();

        if (PlayOnAwake)
            LoadInScenes.OnDoneHandler += OnStart;

        MissionEvents.OnMissionFail += FadeOut;
        MissionEvents.OnMissionComplete += FadeOut;
        MissionEvents.OnSpecialMissionComplete += FadeOut;
    }

    void FadeOut()
    {
        source.DOFade(0.0f, 0.5f);
    }

    private void OnStart()
    {
        Stop();
        Play();
    }

    public void Stop()
    {
        PlayIndex = 0;

        source.Stop();
    }

    void Play()
    {
        // PlayList must hold at least one entry when the sequence starts.
        AudioData data = PlayList[PlayIndex];

        source.clip = data.Clip;

        if (timer != null)
            StopCoroutine(timer);

        if (!data.Loop && data.EndFrame < 0.0f)
        {
            timer = StartCoroutine(CheckTime());
        }
        else if (!data.Loop)
        {
            timer = StartCoroutine(CheckTime(data.EndFrame));
        }
        else
        {
            // A looping entry schedules no timer, so the sequence stays on it.
            source.loop = true;
        }

        source.Play();
        // Volume is reset to full because a mission-end fade may have dropped it to zero.
        source.volume = 1.0f;
    }

    IEnumerator CheckTime()
    {
        source.loop = false;
        yield return new WaitForSecondsRealtime(source.clip.length);
        Next();
    }

    IEnumerator CheckTime(float seconds)
    {
        source.loop = false;
        yield return new WaitForSecondsRealtime(seconds);
        Next();
    }

    void Next()
    {
        PlayIndex++;

        // The sequence ends after the last entry.
        if (PlayIndex < PlayList.Count)
            Play();
    }

    void OnDisable()
    {
        MissionEvents.OnMissionFail -= FadeOut;
        MissionEvents.OnMissionComplete -= FadeOut;
        MissionEvents.OnSpecialMissionComplete -= FadeOut;

        if (PlayOnAwake)
            LoadInScenes.OnDoneHandler -= OnStart;
    }
}

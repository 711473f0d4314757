/*
 * Shows and hides scene objects around the end of an endless wave. Clear and fail events switch on
 * their own object lists. The two animation-finished events, which this component can also raise
 * through its public methods, switch off the matching lists. Handlers are added in OnEnable and
 * taken off in OnDisable, so an inactive handler reacts to nothing.
 */
using UnityEngine;

public class EndlessEventsHandler : MonoBehaviour
{
    public GameObject[] EnableOnWaveEnd;
    public GameObject[] EnableOnWaveFailed;
    public GameObject[] DisableOnWaveClearAnimationFinished;
    public GameObject[] DisableOnWaveFailedAnimationFinished;

    private void OnEnable()
    {
        //Register Events
        EventManager.OnWaveClear += new EventManager.GenericDelegate<int>(EventManager_OnWaveEnd);
        EventManager.OnWaveFailed += new EventManager.GenericDelegate<int>(EventManager_OnWaveFailed);
        EventManager.OnWaveClearAnimationFinished += new EventManager.Event(EventManager_OnWaveClearAnimationFinished);
        EventManager.OnWaveFailAnimationFinished += new EventManager.Event(EventManager_OnWaveFailAnimationFinished);

    }

   

    /// <summary>
    /// Removal works with fresh delegate instances because delegates compare equal when they share
    /// target and method.
    /// </summary>
    private void OnDisable()
    {
        //Unregister Events
        EventManager.OnWaveClear -= new EventManager.GenericDelegate<int>(EventManager_OnWaveEnd);
        EventManager.OnWaveFailed -= new EventManager.GenericDelegate<int>(EventManager_OnWaveFailed);
        EventManager.OnWaveClearAnimationFinished -= new EventManager.Event(EventManager_OnWaveClearAnimationFinished);
        EventManager.OnWaveFailAnimationFinished -= new EventManager.Event(EventManager_OnWaveFailAnimationFinished);
    }

    /// <summary>
    /// Raises the shared event rather than acting locally, so this handler's disable list and every
    /// other listener react together, including EndlessManager, which opens the next menu.
    /// </summary>
    public void WaveClearedAnimationFinished()
    {
        EventManager.WaveClearAnimationFinished();
    }

    public void WaveFailedAnimationFinished()
    {
        EventManager.WaveFailAnimationFinished();
    }

    private void EventManager_OnWaveFailAnimationFinished()
    {
        DisableCollection(DisableOnWaveFailedAnimationFinished);
    }

    private void EventManager_OnWaveClearAnimationFinished()
    {
        DisableCollection(DisableOnWaveClearAnimationFinished);
    }

    private void EventManager_OnWaveFailed(int wave)
    {
        EnableCollection(EnableOnWaveFailed);
    }

    void EventManager_OnWaveEnd(int wave)
    {
        EnableCollection(EnableOnWaveEnd);
    }

    /// <summary>
    /// Every slot of the array must hold an object, or the loop throws; an empty array does
    /// nothing. The wave number passed to the event handlers is not used.
    /// </summary>
    private void EnableCollection(GameObject[] collection)
    {
        for(int i = 0; i < collection.Length; i++)
        {
            collection[i].SetActive(true);
        }
    }

    private void DisableCollection(GameObject[] collection)
    {
        for (int i = 0; i < collection.Length; i++)
        {
            collection[i].SetActive(false);
        }
    }

}

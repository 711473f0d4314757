/*
 * Boot scene controller driven by a small state machine. It shows the logo for logoTime seconds,
 * then loads scene index 1 in the background with activation held back, and finally lets that
 * scene activate. The optional slider shows one combined progress bar: the logo phase fills 0 to
 * 0.6 and loading fills 0.6 to 1. Platform sign-in can start alongside the load.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

public class Initialization : MonoBehaviour {

    public const int DEFAULT_SCENE_INDEX = 1;

    [SerializeField]
    [Tooltip("The amount of seconds to show the logo during load.")]
    public float logoTime;

    [SerializeField]
    [Tooltip("The UI Slider for loading progress. This is optional")]
    public Slider slider;

    float loadCounter = 0;
    AsyncOperation async;


    StateMachine<State> state;


    public UnityEvent onAuthenticate;

    public bool StartGooglePlayGames;

    public enum State
    {
        ShowLogo,
        LoadScene,
        StartScene
    }

    void Awake ()
    {
        state = new StateMachine<State>(this);


        ZPlayerPrefs.Initialize("YOUR_PREFS_PASSWORD", "YOUR_PREFS_SALT");
    }

    void Update()
    {
        state.Update();
    }

    void Start () 
    {
        state.SetState(State.ShowLogo);  
    }


    void Update_ShowLogo()
    {
        loadCounter += Time.deltaTime;

        if(slider != null)
        {
            // With logoTime 2, after 1 second this gives 1/2 * 0.6 = 0.3. It can pass 0.6 for one
            // frame before the state switches.
            slider.value = loadCounter / logoTime * 0.6f;
        }

        if(loadCounter > logoTime)
        {
            state.SetState(State.LoadScene);
        }
    }

    void Begin_LoadScene()
    {
       

        if (StartGooglePlayGames)
        {
            // Sign-in runs alongside the scene load. onAuthenticate fires only on success,
            // whenever the callback arrives.
            Social.localUser.Authenticate((bool success) =>
            {
                if (success == true)
                {
                    this.onAuthenticate.Invoke();
                }
            });
        }

        async = SceneManager.LoadSceneAsync(DEFAULT_SCENE_INDEX);
        // While activation is held back, Unity stops reporting progress at 0.9. That is why the
        // loop waits for 0.85 rather than 1.
        async.allowSceneActivation = false;

        StartCoroutine(LoadSceneByIndex());
    }

    IEnumerator LoadSceneByIndex()
    {
        while (async.progress < 0.85f)
        {
            // A load progress of 0.5 maps to 0.6 + 0.2 = 0.8 on the slider.
            float prog = 0.6f + (async.progress * 0.4f);

            if (slider != null)
            {
                slider.value = prog;
            }

            yield return null;
        }

        state.SetState(State.StartScene);
    }


    void Begin_StartScene()
    {
        if(slider != null)
        {
            slider.value = 1f;
        }

        // Releasing activation here is what finally switches to the loaded scene.
        async.allowSceneActivation = true;
    }
}

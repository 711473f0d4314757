// The host's part for the boot scene (build index 0): the objects Unity's scene would hold, with
// their inspector fields set, as the start and the tests join them.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class BootScene
{
    public const string Name = "Initialization";
    public const string FirstSceneName = "Menu";

    /// <summary>Registers the build scenes, resets the player and builds scene 0.</summary>
    public static Initialization Build(float logoTime, bool startGooglePlayGames)
    {
        SceneManager.RegisterScene(0, Name);
        SceneManager.RegisterScene(Initialization.DEFAULT_SCENE_INDEX, FirstSceneName);
        EngineLoop.Reset();

        var sliderObject = new GameObject("LoadingSlider", typeof(RectTransform));
        var slider = sliderObject.AddComponent<Slider>();

        var root = new GameObject("Initialization");
        root.SetActive(false);
        var init = root.AddComponent<Initialization>();
        init.logoTime = logoTime;
        init.slider = slider;
        init.StartGooglePlayGames = startGooglePlayGames;
        init.onAuthenticate = new UnityEngine.Events.UnityEvent();
        root.SetActive(true);
        return init;
    }
}

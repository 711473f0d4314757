/*
 * Boots the start scene on the simulated engine loop and checks the slider fill, the sign-in
 * callback and the scene switch. It also checks how the secure preference wrapper falls back to
 * plain preferences. Each test steps time by hand with EngineLoop and reads shared static state
 * such as SceneManager, Social and PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests : TestHost
{
    [Fact]
    public void BootFillsTheSliderThenActivatesSceneOne()
    {
        // With a 1 s logo, the asserts below imply that the logo phase fills the slider linearly
        // up to 0.6. Half a second in (five 0.1 s steps), 0.5 × 0.6 = 0.3.
        var init = BootScene.Build(logoTime: 1f, startGooglePlayGames: true);
        var slider = init.slider;
        int authenticated = 0;
        init.onAuthenticate.AddListener(() => authenticated++);

        float logoEnd = -1f;
        // The loop is capped at 40 steps of 0.1 s, so a boot that never switches scenes fails
        // instead of hanging.
        for (int i = 0; i < 40 && SceneManager.GetActiveScene().buildIndex != Initialization.DEFAULT_SCENE_INDEX; i++)
        {
            float before = slider.value;
            EngineLoop.Step(0.1f);
            if (i == 4) Assert.Equal(0.3f, slider.value, 2);
            // Records the slider value on the first step after authentication fires, which the
            // test expects to be the end of the logo phase (0.6).
            if (logoEnd < 0f && authenticated > 0) logoEnd = slider.value;
            Assert.True(slider.value >= before);
        }

        Assert.Equal(0.6f, logoEnd, 2);
        Assert.Equal(Initialization.DEFAULT_SCENE_INDEX, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(1f, slider.value);
        Assert.Equal(1, authenticated);
        // Unity's overloaded == reports a destroyed object as null, so this checks that the
        // Initialization component destroyed itself after loading.
        Assert.True(init == null);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void RefusedSignInDoesNotFireOnAuthenticate()
    {
        var init = BootScene.Build(logoTime: 0.2f, startGooglePlayGames: true);
        // The refusal is set after Build but before any step, so the sign-in attempt made during
        // stepping sees it.
        Social.refuseSignIn = true;
        int authenticated = 0;
        init.onAuthenticate.AddListener(() => authenticated++);
        EngineLoop.Run(20, 0.1f);
        Assert.Equal(0, authenticated);
        Assert.Equal(Initialization.DEFAULT_SCENE_INDEX, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void SecureReadFallsBackToPlainPrefsAndCopiesTheValue()
    {
        PlayerPrefs.SetInt("Legacy", 42);
        Assert.False(ZPlayerPrefs.HasKey("Legacy"));

        // The first read misses the secure store, returns the plain value and copies it in. That
        // is why the value is still 42, not the default 7, after the plain key is deleted.
        Assert.Equal(42, SecurePlayerPrefs.GetInt("Legacy", 7));
        Assert.True(ZPlayerPrefs.HasKey("Legacy"));
        PlayerPrefs.DeleteKey("Legacy");
        Assert.Equal(42, SecurePlayerPrefs.GetInt("Legacy", 7));
    }

    [Fact]
    public void SecureHasKeySeesKeysWrittenThroughItAndLegacyKeys()
    {
        Assert.False(SecurePlayerPrefs.HasKey("Gold"));
        SecurePlayerPrefs.SetInt("Gold", 5);
        Assert.True(SecurePlayerPrefs.HasKey("Gold"));
        PlayerPrefs.SetInt("Legacy", 1);
        Assert.True(SecurePlayerPrefs.HasKey("Legacy"));
    }
}

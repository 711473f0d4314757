// The start: builds the boot scene and runs the frame loop until the first scene is active.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        const float frame = 0.1f;
        var init = BootScene.Build(logoTime: 1f, startGooglePlayGames: true);
        init.onAuthenticate.AddListener(() => Console.WriteLine("signed in: onAuthenticate fired"));
        var slider = init.slider;

        // Stops when the active scene reaches DEFAULT_SCENE_INDEX, or after 100 steps of 0.1 each.
        for (int i = 0; i < 100 && SceneManager.GetActiveScene().buildIndex != Initialization.DEFAULT_SCENE_INDEX; i++)
        {
            EngineLoop.Step(frame);
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "t={0:F1}s slider={1:F2}", Time.time, slider.value));
        }
        Scene active = SceneManager.GetActiveScene();
        Console.WriteLine("active scene: " + active.buildIndex + " " + active.name);
        // The exit code is 0 when the first scene became active, and 1 when the loop ran out of
        // steps first.
        return active.buildIndex == Initialization.DEFAULT_SCENE_INDEX ? 0 : 1;
    }
}

/*
 * Reloads, in single mode, the first scene in the loaded list whenever the ResetObject
 * cross-platform button is pressed.
 */
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.SceneManagement;
using UnityEngine;

[RequireComponent (typeof (GUITexture))]
public class ForcedReset : MonoBehaviour
{
    /// <summary>
    /// GetSceneAt(0) is the first loaded scene, which need not be the active one, and loading it by
    /// name unloads the others.
    /// </summary>
    private void Update()
    {
        // if we need to reset...
        if (CrossPlatformInputManager.GetButtonDown("ResetObject"))
        {
            // ... reload the scene
            SceneManager.LoadScene(SceneManager.GetSceneAt(0).name);
        }
    }
}

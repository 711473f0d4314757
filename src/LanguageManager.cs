using UnityEngine;
using GeneralMenus;
using I2.Loc;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class LanguageManager : MonoBehaviour
{
    public static Language mLanguage;
    public Language initLanguage;
    
    public static bool isLoad = false;

    /// <summary>
    /// The first instance persists across scenes and sets the starting language; later copies
    /// destroy themselves.
    /// </summary>
    void Awake()
    {
        if (!isLoad)
        {
            isLoad = true;
            DontDestroyOnLoad(gameObject);
            mLanguage = initLanguage;
            SceneManager.sceneLoaded += loadedEve;
        }
        else
        {
            Destroy(gameObject);
        }
    }

#if UNITY_EDITOR
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
            // In the editor only, pressing R wipes every saved PlayerPrefs value, progress included.
            PlayerPrefs.DeleteAll();
        }
    }
#endif

    public static void ChangLanguge()
    {
        // FindObjectsOfTypeAll also returns inactive objects, so hidden UI is updated too.
        LanguageImageComponent[] images = Resources.FindObjectsOfTypeAll<LanguageImageComponent>();
        foreach (LanguageImageComponent image in images)
        {
            image.ChangLanguage(mLanguage);
        }
        LanguageTextComponent[] texts = Resources.FindObjectsOfTypeAll<LanguageTextComponent>();


        foreach (LanguageTextComponent text in texts)
        {
            text.ChangLanguage(mLanguage);
        }

        LanguageTextMeshComponent[] textmashs = Resources.FindObjectsOfTypeAll<LanguageTextMeshComponent>();


        foreach (LanguageTextMeshComponent text in textmashs)
        {
            text.ChangLanguage(mLanguage);
        }

    }

    /// <summary>
    /// Reapplies the current language after every scene load.
    /// </summary>
    public void loadedEve(Scene s, LoadSceneMode mode)
    {
        ChangLanguge();
    }



}

/*
 * Works like the UI text version, but for a TextMesh. The string is chosen on enable and on each
 * LanguageManager update, with English used for every language except Chinese.
 */
using UnityEngine;
using GeneralMenus;

public class LanguageTextMeshComponent : MonoBehaviour
{
    private TextMesh mText;
    [Header("-----------------------------------------------")]
    public string ChineseText;
    public string EnglishText;

    void OnEnable()
    {
        ChangLanguage(LanguageManager.mLanguage);
    }

    public void ChangLanguage(Language language)
    {
        if (mText == null)
        {
            mText = GetComponent<TextMesh>();
        }
        string mString = language == Language.Chinese ? ChineseText : EnglishText;
        // An escaped "\n" sequence and any "*" both turn into real line breaks.
        mString = mString.Replace("\\n", "\n");
        mString = mString.Replace("*", "\n");

        mText.text = mString;
    }
}

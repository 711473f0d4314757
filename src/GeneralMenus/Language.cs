/*
 * Languages as values of GeneralMenus.Language, which LanguageType refers to.
 */
namespace GeneralMenus
{
    public enum Language
    {
        Chinese,
        English
    }
}

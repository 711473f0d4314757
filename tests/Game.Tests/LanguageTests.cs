/*
 * Checks that the game's chosen language reaches text labels, text-mesh labels and image labels. A
 * scene load must reapply that language, even to labels that were built inactive. When two
 * managers exist, the second must yield to the first. The I2 localization helpers must change
 * LocalizationManager.CurrentLanguage. The constructor clears the manager's static state, and each
 * test then builds its objects through TestHost helpers and steps the engine loop.
 */
using GeneralMenus;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LanguageTests : TestHost
{
    readonly Sprite chinese = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
    readonly Sprite english = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);

    public LanguageTests()
    {
        // The manager keeps its loaded flag and its language in static fields. xUnit makes a new
        // instance for each test, but statics survive between tests, so a language set by one test
        // would otherwise leak into the next.
        LanguageManager.isLoad = false;
        LanguageManager.mLanguage = default;
    }

    static LanguageManager Manager(Language initial)
    {
        // The configure callback sets initLanguage on the new manager.
        return Make<LanguageManager>(m => m.initLanguage = initial);
    }

    static T Labelled<T, TLabel>(bool active) where T : Component where TLabel : MonoBehaviour
    {
        var go = new GameObject(typeof(TLabel).Name);
        // The object stays inactive while the label is filled in. Unity runs a component's
        // start-up callbacks on activation, so the label already holds both texts when it first
        // applies a language.
        go.SetActive(false);
        var target = go.AddComponent<T>();
        var label = go.AddComponent<TLabel>();
        // The stored strings use "*" and a literal backslash-n as line breaks. The theory data
        // expects both to display as a real newline: "Start\\nGame" shows as "Start\nGame", and
        // the Chinese text splits at the "*".
        if (label is LanguageTextComponent t) { t.ChineseText = "开始*游戏"; t.EnglishText = "Start\\nGame"; }
        if (label is LanguageTextMeshComponent m) { m.ChineseText = "开始*游戏"; m.EnglishText = "Start\\nGame"; }
        // Passing false leaves the object inactive, as the hidden label in the scene test needs:
        // that label only receives its text on the scene load.
        go.SetActive(active);
        return target;
    }

    /// <summary>
    /// Unlike Labelled, this returns the flag still inactive, with both sprites assigned.
    /// </summary>
    LanguageImageComponent ImageLabel()
    {
        var go = new GameObject("Flag");
        go.SetActive(false);
        go.AddComponent<Image>();
        var label = go.AddComponent<LanguageImageComponent>();
        label.ChineseSprite = chinese;
        label.EnglishSprite = english;
        return label;
    }

    [Theory]
    [InlineData(Language.English, "Start\nGame")]
    [InlineData(Language.Chinese, "开始\n游戏")]
    public void LabelsShowTheManagersLanguageAndALoadReappliesThemAll(Language language, string expected)
    {
        Text hiddenText = null;
        LanguageImageComponent image = null;
        // The callback runs when scene 1 loads, so the hidden text and the flag are created inside
        // the loaded scene, after the manager already holds its language.
        SceneManager.RegisterScene(1, "Battle", () =>
        {
            hiddenText = Labelled<Text, LanguageTextComponent>(false);
            image = ImageLabel();
        });
        Manager(language);
        var text = Labelled<Text, LanguageTextComponent>(true);
        var mesh = Labelled<TextMesh, LanguageTextMeshComponent>(true);

        Assert.Equal(language, LanguageManager.mLanguage);
        Assert.Equal(expected, text.text);
        Assert.Equal(expected, mesh.text);

        // Loading the scene and stepping one frame is what applies the language to the labels
        // created or left inactive during the load.
        SceneManager.LoadScene(1);
        EngineLoop.Step(0.02f);

        Assert.Equal(expected, hiddenText.text);
        // The Chinese case expects the chinese sprite and the English case expects the english
        // one.
        Assert.Same(language == Language.Chinese ? chinese : english, image.GetComponent<Image>().sprite);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ASecondManagerDestroysItselfAndTheFirstLanguageStays()
    {
        LanguageImageComponent inScene = null;
        LanguageManager second = null;
        SceneManager.RegisterScene(1, "Battle", () =>
        {
            // This manager is made during the scene load, while the first one already exists, and
            // it asks for Chinese.
            second = Manager(Language.Chinese);
            inScene = ImageLabel();
        });
        var first = Manager(Language.English);

        SceneManager.LoadScene(1);
        EngineLoop.Step(0.02f);
        // Unity's overloaded == reports a destroyed object as null. This checks that the second
        // manager destroyed itself and the first survived.
        Assert.True(second == null);
        Assert.False(first == null);
        Assert.Equal(Language.English, LanguageManager.mLanguage);
        Assert.Same(english, inScene.GetComponent<Image>().sprite);

        // A second load of the same scene keeps English and the english sprite, so repeated loads
        // don't pick up the destroyed manager's Chinese.
        SceneManager.LoadScene(1);
        EngineLoop.Step(0.02f);
        Assert.Equal(Language.English, LanguageManager.mLanguage);
        Assert.Same(english, inScene.GetComponent<Image>().sprite);
        Assert.Empty(EngineLoop.Exceptions);
    }

    static T I2Object<T>() where T : MonoBehaviour
    {
        // Only English and Chinese are registered in the I2 table before the component is made.
        LocalizationManager.AddLanguage("English");
        LocalizationManager.AddLanguage("Chinese");
        return Make<T>();
    }

    [Fact]
    public void LanguageButtonsSetOnlyLanguagesTheTableHas()
    {
        var buttons = I2Object<tk2dChangeLanguage>();
        LocalizationManager.CurrentLanguage = "Chinese";

        // French is not in the table, so the current language stays Chinese.
        buttons.SetLanguage_French();
        Assert.Equal("Chinese", LocalizationManager.CurrentLanguage);

        buttons.SetLanguage_English();
        Assert.Equal("English", LocalizationManager.CurrentLanguage);
    }

    [Fact]
    public void ToggleLanguageMovesToTheNextLanguageEveryThreeSeconds()
    {
        I2Object<ToggleLanguage>();
        Assert.Equal("English", LocalizationManager.CurrentLanguage);

        // The steps are 0.1 seconds, giving running totals of 2.9, 3.3, 5.9 and 6.3 seconds. The
        // switches land after the 3 and 6 second marks, and with two languages the second switch
        // wraps back to English.
        EngineLoop.RunFor(2.9f, 0.1f);
        Assert.Equal("English", LocalizationManager.CurrentLanguage);
        EngineLoop.RunFor(0.4f, 0.1f);
        Assert.Equal("Chinese", LocalizationManager.CurrentLanguage);
        EngineLoop.RunFor(2.6f, 0.1f);
        Assert.Equal("Chinese", LocalizationManager.CurrentLanguage);
        EngineLoop.RunFor(0.4f, 0.1f);
        Assert.Equal("English", LocalizationManager.CurrentLanguage);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TheRKeyLeavesTheSavesAlone()
    {
        Manager(Language.English);
        PlayerPrefs.SetInt("Gold", 5);
        // R is held for one frame while a manager exists. The saved Gold value of 5 must survive
        // it.
        Input.SetKey(KeyCode.R, true);
        EngineLoop.Step(0.02f);
        Assert.Equal(5, PlayerPrefs.GetInt("Gold"));
    }
}

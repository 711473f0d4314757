/*
 * Picks ChineseSprite for Language.Chinese and EnglishSprite for any other language. The Image is
 * looked up on the first call, because LanguageManager may call this on inactive objects.
 */
using GeneralMenus;
using UnityEngine;
using UnityEngine.UI;

public class LanguageImageComponent : MonoBehaviour {
	private Image mImage;
	public Sprite ChineseSprite;
	public Sprite EnglishSprite;


	public void ChangLanguage(Language language) {
		if (mImage == null) {
			mImage = GetComponent<Image>();
		}
		mImage.sprite = language == Language.Chinese ? ChineseSprite : EnglishSprite;
	}

}

/*
 * Language switches meant to be wired to UI events. The fixed-language shortcuts all forward to
 * SetLanguage.
 */
using UnityEngine;
using I2.Loc;

namespace I2.Loc
{
    public class tk2dChangeLanguage : MonoBehaviour 
    {
        public void SetLanguage_English() { SetLanguage("English"); }
		public void SetLanguage_French() { SetLanguage("French"); }
		public void SetLanguage_Spanish() { SetLanguage("Spanish"); }
			

		public void SetLanguage (string LangName)
		{
			// Names the localization manager does not report as available are ignored, so the
			// current language stays as it was.
			if (LocalizationManager.HasLanguage (LangName, true, true))
				LocalizationManager.CurrentLanguage = LangName;
		}

    }
}

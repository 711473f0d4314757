/*
 * Cycles the current language through the manager's list, first three seconds after Start and then
 * every three seconds.
 */
using System;
using UnityEngine;
using I2.Loc;

namespace I2.Loc
{
	public class ToggleLanguage : MonoBehaviour
	{
		void Start ()
		{
			Invoke ("test", 3);
		}
		
		void test ()
		{
			var AllLanguages = LocalizationManager.GetAllLanguages();
			int idx = AllLanguages.IndexOf( LocalizationManager.CurrentLanguage );
			
			if (idx>=0)
			{
				// With 3 languages and the current one at index 2, (2+1)%3 = 0 wraps to the first.
				// A language missing from the list causes no change, but the timer keeps running.
				idx = (idx + 1) % AllLanguages.Count;
				LocalizationManager.CurrentLanguage = AllLanguages[idx];
			}
			
			Invoke ("test", 3);
		}
	}
}

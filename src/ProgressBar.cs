/*
 * Copies a LoadingScreen on the same GameObject into an image fill and a percentage label each
 * frame. Example: Progress 0.456 gives fill 0.456 and "45%", because the int cast truncates.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.LoadingScreen;

public class ProgressBar : MonoBehaviour
{
    public Image    Bar;
    public Text     Text;

    LoadingScreen ls;

	void Start ()
	{	
		ls = GetComponent<LoadingScreen>();
	}
	
	void Update ()
	{
		if(Bar != null)
		{
			Bar.fillAmount = ls.Progress;
		}

		if(Text != null)
		{
            Text.text = (int)(ls.Progress * 100) + "%";
		}
	}
}

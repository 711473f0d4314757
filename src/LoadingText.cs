/*
 * Animates one, two and then three dots after the text captured at enable, waiting two seconds
 * between steps. The sequence repeats by starting a fresh coroutine each round and stops when the
 * GameObject is deactivated.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LoadingText : MonoBehaviour {

    public float waitTime = 3;
    public Text textComponent;
    protected string text;

    void OnEnable()
    {
		// The base text is captured here, and each step adds dots to it rather than to the text
		// currently shown.
		text = textComponent.text;
		StartCoroutine (loadingTextEffect(2));
    }

	IEnumerator loadingTextEffect(float waitTime)
	{

		textComponent.text = text + ".";

		yield return new WaitForSeconds(waitTime);

		textComponent.text = text + "..";

		yield return new WaitForSeconds(waitTime);

		textComponent.text = text + "...";
		
		yield return new WaitForSeconds(waitTime);
		StartCoroutine (loadingTextEffect (2));

	}
}

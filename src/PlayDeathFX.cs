/*
 * Keeps a set of fire particle systems hidden until the root object's Health raises OnDeath, then
 * shows and plays them all. ResetFX hides and stops them again, and OnDestroy drops the
 * subscription.
 */
using UnityEngine;

public class PlayDeathFX : MonoBehaviour
{

	public ParticleSystem[] fire;

	// Use this for initialization
	void Start ()
	{
		Health health = transform.root.GetComponent<Health> ();

		if ( health != null)
		{
			health.OnDeath += PlayDeathFX_onDeath; 
        }

		for(int i=0;i<fire.Length;i++)
		{
			fire[i].gameObject.SetActive(false);
		}
	}

	void OnDestroy()
	{
		Health health = transform.root.GetComponent<Health> ();

		if ( health != null)
		{
			health.OnDeath -= PlayDeathFX_onDeath; 
        }
    }

	public void ResetFX()
	{
		for(int i=0;i<fire.Length;i++)
		{
			fire[i].gameObject.SetActive(false);
            fire[i].Stop();
		}
	}

	void PlayDeathFX_onDeath ()
	{
		for(int i=0;i<fire.Length;i++)
		{
			fire[i].gameObject.SetActive(true);
            fire[i].Play();
		}
	}
}

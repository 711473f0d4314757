using UnityEngine;

public class TimedDestroyer : MonoBehaviour
{
    float counter;

    public float Deadline = 5;

	// Update is called once per frame
	void Update () 
	{
	    counter += Time.deltaTime;
        // Destroys the object on the first frame after the elapsed time passes Deadline, counted
        // from when the component first updates.
        if (counter > Deadline) Destroy(gameObject);
	}
}

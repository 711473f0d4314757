/*
 * Destroys its GameObject in the first Update after the ParticleSystem on the same object reports
 * stopped. That component must exist.
 */
using UnityEngine;

[System.Serializable]
public class AutoDestroy : MonoBehaviour
{
    public ParticleSystem tmpPtclObj;

    public virtual void Awake()
    {
        tmpPtclObj = (ParticleSystem)(gameObject.GetComponent(typeof(ParticleSystem)));

    }

    public virtual void Update()
    {
        if (tmpPtclObj.isStopped)
        {
            Destroy(gameObject);
        }
    }

    public virtual void Main()
    {
    }
}

/*
 * Pulses the object's local scale around startScale, adding the same cosine offset to all three
 * axes so the shape stays uniform.
 */
using UnityEngine;

public class ScaleWobble : MonoBehaviour {
    public float pulseScale;
    public Vector3 startScale;
    public float speed = 1;

    void Update()
    {
        var scale = Vector3.one;

        // Unscaled time keeps the pulse running while timeScale is 0. The offset swings between
        // -pulseScale and +pulseScale with a period of 2π/speed.
        scale.x = startScale.x + (float)(System.Math.Cos(Time.unscaledTime*speed)* pulseScale);
        scale.y = startScale.y + (float)(System.Math.Cos(Time.unscaledTime*speed)* pulseScale); 
        scale.z = startScale.z + (float)(System.Math.Cos(Time.unscaledTime*speed)* pulseScale); 

        transform.localScale = scale;

    }
}

using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Touch area that turns drags into a camera orbit rotation: horizontal drags turn the yaw,
/// vertical drags the pitch, which stays between MinPitch and MaxPitch.
/// </summary>
public class CameraTouchPanel : MonoBehaviour, IDragHandler
{
    public float Sensitivity = 0.2f;
    public float MinPitch = -10f;
    public float MaxPitch = 60f;

    [SerializeField]
    private float yaw;
    [SerializeField]
    private float pitch = 10f;

    public void OnDrag(PointerEventData eventData)
    {
        yaw += eventData.delta.x * Sensitivity;
        pitch = Mathf.Clamp(pitch - eventData.delta.y * Sensitivity, MinPitch, MaxPitch);
    }

    public Quaternion GetRotation()
    {
        return Quaternion.Euler(pitch, yaw, 0f);
    }
}

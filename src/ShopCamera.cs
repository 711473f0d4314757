/*
 * Orbits the camera around Target. Each LateUpdate it takes the touch panel's rotation, applies
 * the settings' rotation offset, and places the camera at PositionOffset plus the target position,
 * pulled back currentOffset units along that rotation.
 */
using DG.Tweening;
using UnityEngine;
using WelbeVel;

public class ShopCamera : MonoBehaviour
{
    public GameObject Target;

    public CameraTouchPanel TouchPanel;
    public CameraSetting CurrentCameraSettings;

    [Header("Debug")]
    public float currentOffset;
    protected Tweener _tweenOffset;

    public void SetCameraSettings(CameraSetting cameraSetting) {
        CurrentCameraSettings = cameraSetting;

        if (_tweenOffset != null)
        {
            _tweenOffset.Kill(false);
        }
        // Tweens the pull-back distance from its current value, so switching settings moves the
        // camera smoothly. The previous tween is killed so that only one writes currentOffset.
        _tweenOffset = DOVirtual.Float(currentOffset, cameraSetting.Offset, cameraSetting.DurationOffset, (float offset) =>
        {
            currentOffset = offset;
        }).SetEase(cameraSetting.Ease);
    }

    void LateUpdate()
    {
        if (Target != null && TouchPanel != null && CurrentCameraSettings != null)
        {
            Quaternion rotation = TouchPanel.GetRotation() * Quaternion.Euler(CurrentCameraSettings.RotationOffset);

            transform.position = CurrentCameraSettings.PositionOffset + Target.transform.position +
                                 rotation * Vector3.back * currentOffset;
            transform.rotation = rotation;
        }
    }
}

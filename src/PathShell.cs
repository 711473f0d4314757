/*
 * Flies a projectile along a curved arc that copies a DOTweenPath template, stretched to the
 * target's horizontal distance. SetBaseValues records the template's duration, its last waypoint's
 * x as the reference distance, and its height. DoPath and SetTarget rescale each waypoint by the
 * ratio of the real distance to that reference. DoPath tweens this transform, and SelfDestruct
 * kills that tween. SetTarget rewrites the template's waypoints in place and plays the template.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class PathShell : Projectile
{
    public DOTweenPath Path;

    public float baseDuration;
    public float baseDistance;
    public float baseHeight;

    private Tween pathTween;

    public PathShell()
        : base()
    {

    }
    protected override void Awake()
    {
        base.Awake();
    }

    public override void SetProjectile(Transform start, Vector3 target, float dam, bool useDamageRadius, Action<Vector3> onHitCallback = null)
    {
        base.SetProjectile(start,target, dam, useDamageRadius, onHitCallback);

        DoPath(start.position, target);
    }

    public void DoPath(Vector3 start, Vector3 target)
    {
        // Room for three waypoints, one per template waypoint.
        Vector3[] points = new Vector3[3];
        PathType pathType = PathType.CatmullRom;
        PathMode pathMode = PathMode.Full3D;
        int resolution = 2;
        float targetDistance = Vector3.Distance(new Vector3(target.x, 0, target.z), new Vector3(start.x, 0, start.z));
        // Example: baseDistance 100 and a target 50 units away give 0.5. A waypoint at x 50 then
        // lands 25 units along the start-to-target direction, a peak 20 above baseHeight drops to
        // 10, and the duration halves.
        float distanceRatio = targetDistance / baseDistance;
        float yRatio = Path.transform.position.y / baseHeight;

        for (int i = 0; i < Path.wps.Count; i++)
        {
            Vector3 p = Path.wps[i];
            float peakY = p.y;

            float relativeY = peakY - baseHeight;

            Vector3 direction = (target - start).normalized;

            float xRatio = p.x / baseDistance;

            // Heights are absolute: baseHeight plus the scaled offset, independent of start.y.
            points[i] = new Vector3(start.x + (direction.x * baseDistance * distanceRatio * xRatio), baseHeight + (relativeY * distanceRatio), start.z + (direction.z * baseDistance * distanceRatio * xRatio));
        }

        float duration = baseDuration * distanceRatio;

        // SetLookAt(0.1f) turns the shell to face a point slightly ahead on the path.
        pathTween = transform.DOPath(points, duration, pathType, pathMode, resolution).SetLookAt(0.1f);
    }

    public void SetTarget(Vector3 start, Vector3 target)
    {

        float targetDistance = Vector3.Distance(new Vector3(target.x, 0, target.z), new Vector3(start.x, 0, start.z));
        float distanceRatio = targetDistance / baseDistance;
        float yRatio = Path.transform.position.y / baseHeight;

        for (int i = 0; i < Path.wps.Count; i++)
        {
            Vector3 p = Path.wps[i];
            float peakY = p.y;

            float relativeY = peakY - baseHeight;

            Vector3 direction = (target - start).normalized;

            float xRatio = p.x / baseDistance;

            Path.wps[i] = new Vector3(start.x + (direction.x * baseDistance * distanceRatio * xRatio), baseHeight + (relativeY * distanceRatio), start.z + (direction.z * baseDistance * distanceRatio * xRatio));

			Debug.Log (Path.wps[i]);
        }
        
        Path.duration = baseDuration * distanceRatio;

        Path.DOPlay();
    }

    public void SetBaseValues()
    {
        baseDuration = Path.duration;
        baseDistance = Path.wps[Path.wps.Count - 1].x;
        baseHeight = Path.transform.position.y;
    }

    protected override void SelfDestruct()
    {
        base.SelfDestruct();

        if (pathTween != null)
        {
            // pathTween is null until DoPath runs; killing it stops the tween from moving this
            // transform once the shell self-destructs.
            pathTween.Kill();
        }
    }
}

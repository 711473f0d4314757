/*
 * On Start, adds a child trigger sphere as wide as the fireable's range with an EnemyDetection
 * component, and fires whenever that component reports a target. Each fire command also turns
 * every gun to the target's horizontal bearing. Projectiles come from the EventManager spawn
 * request and get this fireable's layer.
 */
using UnityEngine;
using UnityEngine.Events;

public class GroundFireable : Fireable {

    protected override void Start() {
        base.Start();
        GameObject feuer = new GameObject();
        feuer.transform.parent = this.transform;
        feuer.transform.localPosition = Vector3.zero;
        feuer.transform.localEulerAngles = Vector3.zero;
        feuer.layer = LayerMask.NameToLayer("PlayerTriggers");
        feuer.name = "EnemyDetection" + this.SlotType;
        SphereCollider col = feuer.AddComponent<SphereCollider>();
        // The detection reach matches the weapon range read at Start and does not follow later
        // changes to it.
        col.radius = range;
        col.isTrigger = true;
        EnemyDetection ed = feuer.AddComponent<EnemyDetection>();

        ed.FireOnEnemy.AddListener(AutomaticFireOnTarget);
    }

    private void OnDisable() {
        EnemyDetection ed = this.GetComponentInChildren<EnemyDetection>();
        // Removes the listener from the first EnemyDetection found under this object.
        ed.FireOnEnemy.RemoveListener(AutomaticFireOnTarget);
    }

    private void AutomaticFireOnTarget(Transform target) {
        if (target != null) {
            OnFireCommand(target.position, target);
        }
    }



    protected override void OnFireCommand(Vector3 targetPosition, Transform target = null, bool noSpread = false) {
        base.OnFireCommand(targetPosition, target);
        // Only the yaw is used: a target offset equally along +x and +z gives 45 degrees.
        float angle = Quaternion.LookRotation(targetPosition - this.transform.position).eulerAngles.y;
        for (int i = 0; i < Guns.Count; i++) {
            Guns[i].Rotate(angle);
        }
    }

    protected override GameObject SpawnProjectile()
    {
        GameObject go = EventManager.RequestSpawnProjectile(shell);
        SetLayer(go);
        return go;
    }
}

using UnityEngine;

namespace WelbeVel.BoundsBox
{
    /// <summary>
    /// A box around a unit in its local space, used to aim at the nearest point of the unit rather
    /// than at its pivot.
    /// </summary>
    public class BoundsBox : MonoBehaviour
    {
        public Bounds Bounds = new Bounds(Vector3.zero, Vector3.one);

        /// <summary>
        /// The point of the box nearest to point, in world space. A point inside the box is
        /// returned as it is.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 localPoint = transform.InverseTransformPoint(point);
            return transform.TransformPoint(Bounds.ClosestPoint(localPoint));
        }
    }
}

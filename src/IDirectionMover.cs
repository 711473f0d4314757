/*
 * Moves a component along a settable direction each physics step. That direction decays over time,
 * and a constant downward gravity offset is added to the position.
 */
using UnityEngine;

public interface IDirectionMover
{
    Vector3 Direction { get; set; }
}
public class MoveInDirection : MonoBehaviour, IDirectionMover
{
    public Vector3 Direction { get; set; }

    public Vector3 Gravity { get; set; }

    public float Speed { get; set; }

    private void Start()
    {
        Gravity = new Vector3(0f, -50f, 0f);
    }

    private void FixedUpdate()
    {
        Direction -= Direction * 0.98f * Time.deltaTime;
        transform.position += (Direction + Gravity) * Time.deltaTime;
    }
}

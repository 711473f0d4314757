/*
 * Empty marker attribute placed on inspector fields, such as Projectile.damage.
 */
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute
{
}

/*
 * Plain component holding a ship's data object, an enemy data object and its list of gun slots.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using UnityEngine;

public class ShipObject : MonoBehaviour
{
    public ShipDataObject ShipData;
    public ShipDataObject EnemyData;
    public List<GunSlot> GunSlots = new List<GunSlot>();
}

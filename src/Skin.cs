/*
 * Serializable record of one skin's id, price, ship and turret materials and sprite resource.
 */
using UnityEngine;

[System.Serializable]
public class Skin
{
    public string Id;
    public int Cost;
    public Material SkinMaterial;
    public Material TurretMaterial;
    public ResourceSprite Sprite;
 
}

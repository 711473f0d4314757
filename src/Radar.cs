/*
 * Minimap that shows tracked transforms as blips. Subclasses add blips with SetEntitiy, each using
 * a copy of a prefab image. Once Initialize has run, every FixedUpdate turns the radar by the
 * player's yaw and places each blip at its flat XZ offset from the player, scaled by Zoom and
 * clamped to a ring. Blips whose targets have been destroyed are removed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Radar : MonoBehaviour
{
    public RectTransform thisRadar;
    public Image EnemyPrefab;
    public Image AllyPrefab;
    public Image DestinationPrefab;
    public RectTransform Map;
    public AnimationCurve radarDistance;
    /// <summary>
    /// UpdateRadar reads player, so it must be set before Initialize.
    /// </summary>
    protected Transform player;
    protected List<Blip> Blips = new List<Blip>();

    private float Radius = 100;
    public float Zoom = 1;
    private bool initialized;

    [System.Serializable]
    public class Blip
    {
        public Transform target;
        public Image image;
    }

    protected virtual void Initialize()
    {
        SetRadar();
        initialized = true;
    }

    public void SetRadar()
    {
        // For example, a radar 300 units wide gives a Radius of 200.
        Radius = thisRadar.sizeDelta.x / 1.5f;
    }

    public void ResetRadar()
    {
        for (int i = 0; i < Blips.Count; i++)
        {
            Destroy(Blips[i].image.gameObject);
        }
        Blips.Clear();
    }

    protected void SetEntitiy(Transform enemy, Image blipPrefab)
    {
        Blip blip = new Blip();
        blip.target = enemy;
        // The copy goes under the prefab's parent and is activated, so the prefab itself can stay
        // inactive.
        blip.image = Instantiate(blipPrefab, blipPrefab.transform.parent);
        blip.image.gameObject.SetActive(true);

        ResetBlip(blip);
        Blips.Add(blip);
    }

    protected void RemoveEntity(Transform enemy)
    {
        Blip target = Blips.Find(x => x.target == enemy);
        if (target != null)
        {
            Blips.Remove(target);
            Destroy(target.image.gameObject);
        }
    }

    private void RemoveEntity(Blip blip)
    {
        Blips.Remove(blip);
        Destroy(blip.image.gameObject);
    }

    public void ResetBlip(Blip blip)
    {
        blip.image.color = Color.white;
    }

    private void FixedUpdate()
    {
        if (!initialized)
        {
            return;
        }
        UpdateRadar();
    }

    public void UpdateRadar()
    {
        thisRadar.transform.localEulerAngles = new Vector3(0, 0, GetPlayerRotation());

        for (int i = 0; i < Blips.Count; i++)
        {
            Blip blip = Blips[i];

            if (blip.target == null)
            {
                // Removing a blip shifts the later entries down, so the blip after it waits until
                // the next FixedUpdate.
                RemoveEntity(blip);
                continue;
            }

            // Each blip is turned against its target's yaw so it shows that target's heading.
            blip.image.transform.localEulerAngles = new Vector3(0, 0, -blip.target.eulerAngles.y);
            Vector2 playerPosition = new Vector2(player.position.x, player.position.z);
            Vector2 targetPosition = new Vector2(blip.target.position.x, blip.target.position.z);

            Vector3 end = targetPosition - playerPosition;
            float dist = end.magnitude / Zoom;
            end.Normalize();
            // The distance is capped at two thirds of Radius. With a Radius of 200, a target 50 m
            // away at Zoom 1 sits 50 units out, and anything farther than 133.3 sits on that ring.
            end *= dist <= Radius / 3 * 2 ? dist : Radius / 3 * 2;

            blip.image.transform.localPosition = end;
        }
    }

    protected virtual float GetPlayerRotation()
    {
        return player.localEulerAngles.y;
    }
}

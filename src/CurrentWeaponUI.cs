/*
 * Shows the special gun of the garage's currently selected ship. While enabled it follows the
 * menu's item changes and also the selected ship's stat changes, moving that second subscription
 * whenever the selection changes. Ships with a built-in turret show the gun with ID SpecialC2.
 * Other ships show the gun named in their stats, or hide the icon and glow when no gun matches.
 */
using UnityEngine;
using WelbeVel.Garage;
using UnityEngine.UI;

public class CurrentWeaponUI : MonoBehaviour
{
    public Image Image;
    public Image Glow;
    public GarageMenu GarageMenu;

    protected GaragePlayer _garagePlayer;
        

    protected void OnEnable()
    {
        if (GarageMenu != null)
        {
            GarageMenu.OnItemChanged += OnItemChanged;
        }
    }

    protected void OnDisable()
    {
        if (GarageMenu != null)
        {
            GarageMenu.OnItemChanged -= OnItemChanged;
        }
    }

    protected void OnItemChanged()
    {
        // Unsubscribing from the previous ship first keeps only one ship's OnShipStatsChanged
        // bound to this handler.
        if (_garagePlayer != null)
        {
            _garagePlayer.OnShipStatsChanged -= OnItemChanged;
        }

        _garagePlayer = GarageMenu.CurrentItem;

        if (_garagePlayer != null)
        {
            _garagePlayer.OnShipStatsChanged += OnItemChanged;

            if (_garagePlayer.PlayerShipData.BuildInTurret)
            {
                SpecialGun gun = Database.Instance.SpecialGuns.Find(a => a.ID == "SpecialC2");

                // If SpecialC2 is not found, the image and glow keep whatever state they had
                // before.
                if (gun != null)
                {
                    Glow.gameObject.SetActive(true);
                    Image.gameObject.SetActive(true);
                    Image.sprite = gun.Sprite.Value;
                }
            }
            else
            {
                if (_garagePlayer != null)
                {
                    string id = _garagePlayer.ShipStats.SpecialGunId;
                    SpecialGun gun = Database.Instance.SpecialGuns.Find(a => a.ID == id);

                    if (gun != null)
                    {
                        Glow.gameObject.SetActive(true);
                        Image.gameObject.SetActive(true);
                        Image.sprite = gun.Sprite.Value;
                    }
                    else
                    {
                        Glow.gameObject.SetActive(false);
                        Image.gameObject.SetActive(false);
                    }
                }
            }
        }
    }
}

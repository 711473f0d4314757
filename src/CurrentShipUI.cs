/*
 * On Start it looks up the "Shop" garage menu, subscribes to its item changes and fills every name
 * text and flag image with the current ship's display name and flag.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Garage;

public class CurrentShipUI : MonoBehaviour
{

    public Text[] NameTexts;
    protected GarageMenu _garageMenu;
    public Image[] Flags;

    public void Start()
    {
        _garageMenu = ItemSelect<GaragePlayer>.GetInstance("Shop") as GarageMenu;
        _garageMenu.OnItemChanged += OnItemChanged;
        // Called once directly so the UI shows the item already selected before any change event
        // fires.
        OnItemChanged();
    }

    protected void OnItemChanged()
    {
        // With no current item, the texts and flags keep their previous values.
        if (_garageMenu.CurrentItem != null)
        {
            for (int i = 0; i < NameTexts.Length; i++)
            {
                if (NameTexts[i] != null)
                {
                    NameTexts[i].text = _garageMenu.CurrentItem.Data.UIFriendlyName;
                }
            }

            for (int i = 0; i < Flags.Length; i++)
            {
                if(Flags[i] != null)
                {
                    Flags[i].sprite = _garageMenu.CurrentItem.Data.UIFlag;
                }                
            }
        }
    }
}

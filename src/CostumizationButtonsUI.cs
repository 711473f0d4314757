/*
 * Each frame, reads the garage's current ship. If that ship has no turret or has a built-in one,
 * it disables the first button of the switch menu and moves the selection from index 0 to index 1.
 * Otherwise it enables that button again.
 */
using UnityEngine;
using WelbeVel.Garage;
using WelbeVel.UI;

public class CostumizationButtonsUI : MonoBehaviour
{

    public GarageMenu GarageMenu;
    public UISwitchMenu buttonMenu;
    protected GaragePlayer _garagePlayer;

    void Update()
    {
        _garagePlayer = GarageMenu.CurrentItem;

        if (_garagePlayer.PlayerShipData.NoTurret)
        {
            buttonMenu.UIButtons[0].Interactable = false;
            if (buttonMenu.SelectedIndex == 0)
                buttonMenu.SelectedIndex = 1;
        }
        else if (_garagePlayer.PlayerShipData.BuildInTurret)
        {
            buttonMenu.UIButtons[0].Interactable = false;
            if (buttonMenu.SelectedIndex == 0)
                buttonMenu.SelectedIndex = 1;
        }
        else
        {
            buttonMenu.UIButtons[0].Interactable = true;
        }
    }
}

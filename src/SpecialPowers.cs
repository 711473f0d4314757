/*
 * Shows and triggers the player's special powers. SpecialPowerNotification and SpecialPowers both
 * re-read Account.SpecialPowerAmounts once on enable and again whenever the account raises
 * OnChanged. A count above zero shows in the normal colour, a count of zero or below shows in the
 * empty colour, and a type with no entry shows 0 in the empty colour. SpecialPowers also wires
 * each power's button to report clicks through EventManager.SpecialClicked, sending the number of
 * flamethrower emitters on the player for the flamethrower and 1 for every other type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;

[System.Serializable]
public class SpecialPowerInfo
{
    public SpecialType SpecialType;
    public int Ammount;
}

public class SpecialPowerNotification : MonoBehaviour
{
    public UnityEngine.UI.Text NotificationText;
    public SpecialType SpecialType;
    public Color NormalColor = Color.white;
    public Color EmptyColor = Color.red;

    void OnEnable()
    {
        Singleton<Account>.Instance.OnChanged += OnChanged;
        // Called once straight away so the label is correct before the first account change.
        OnChanged();
    }

    void OnDisable()
    {
        Singleton<Account>.Instance.OnChanged -= OnChanged;
    }

    void OnChanged()
    {
        if (NotificationText != null)
        {
            if (Singleton<Account>.Instance.SpecialPowerAmounts.ContainsKey(SpecialType))
            {
                int amount = Singleton<Account>.Instance.SpecialPowerAmounts[SpecialType];
                NotificationText.text = amount.ToString();
                NotificationText.color = amount <= 0 ? EmptyColor : NormalColor;
            }
            else
            {
                NotificationText.text = "0";
                NotificationText.color = EmptyColor;
            }
        }
    }
}

public class SpecialPowers : MonoBehaviour
{
    [Serializable]
    public class Power
    {
        public SpecialType Type;
        public WelbeVel.UI.UIButton Button;
        public UnityEngine.UI.Text Label;
        public GameObject Infinity;

        /// <summary>
        /// Written only by OnSpecialAmountReceived; the labels in OnChanged read the account
        /// instead.
        /// </summary>
        [HideInInspector]
        public int Amount;
    }

    public List<Power> Specials = new List<Power>();
    private int flamethrowerFireCount = 0;

    public Color NormalColor = Color.white;
    public Color EmptyColor = Color.red;


    void Start()
    {
        foreach (Power power in Specials)
        {
            // The click handler captures this copy so that each button reports its own type.
            var temptype = power.Type;
            power.Button.onClick.AddListener(() => { Onclick(temptype); });
            // The infinity marker is shown for the flamethrower only when the current ship's
            // database entry has the ID named in this check.
            if (power.Type == SpecialType.Flamethrower && Singleton<Database>.Instance.Tanks[Singleton<Account>.Instance.CurrentShipIndex].ID == "UK_Crocodile")
            {
                power.Infinity.SetActive(true);
            }
        }
    }

    protected void OnEnable()
    {
        Singleton<Account>.Instance.OnChanged += OnChanged;
        OnChanged();
    }

    protected void OnDisable()
    {
        Singleton<Account>.Instance.OnChanged -= OnChanged;
    }

    void Onclick(SpecialType type)
    {
        // The emitter count is found on the first click and cached; it is counted again only while
        // it is still zero.
        if (flamethrowerFireCount == 0)
        {
            flamethrowerFireCount = GameStats.Instance.player.transform.GetComponentsInChildren<FlamethrowerFire>().Length;
        }

        if (type == SpecialType.Flamethrower)
        {
            EventManager.SpecialClicked(type, flamethrowerFireCount);
        }   
        else
        {
            EventManager.SpecialClicked(type, 1);
        }
    }

    void OnSpecialAmountReceived(SpecialType type, int amount)
    {
        UnityEngine.Debug.Log("Special recieved: " + type.ToString());
        Power s = Specials.Find(x => x.Type == type);
        if (s != null)
        {
            s.Amount = amount;
            s.Label.text = amount.ToString();
            // Here the colours are fixed white and red rather than NormalColor and EmptyColor, and
            // only an amount of exactly zero turns red.
            s.Label.color = amount != 0 ? Color.white : Color.red;
            Singleton<Account>.Instance.AccountChanged();

        }
    }

    void OnChanged()
    {
        foreach (Power power in Specials)
        {
            if (Singleton<Account>.Instance.SpecialPowerAmounts.ContainsKey(power.Type))
            {
                int count = Singleton<Account>.Instance.SpecialPowerAmounts[power.Type];
                power.Label.text = count.ToString();
                power.Label.color = count <= 0 ? EmptyColor : NormalColor;
            }
            else
            {
                power.Label.text = "0";
                power.Label.color = EmptyColor;
            }
        }
    }
}

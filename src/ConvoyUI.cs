/*
 * Shows the average health fraction of the allies announced through EventManager.OnRegisterAlly on
 * a fill image. Each registered ship that has a Health component is kept in a list, and its OnHit
 * event recomputes the fill. The slider object stays hidden until the first such ship arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ConvoyUI : MonoBehaviour
{
    public GameObject ConvoySliderObj;
    public Image ConvoySlider;
    protected List<Health> _convoyHealth = new List<Health>();

    protected void OnEnable()
    {        
        EventManager.OnRegisterAlly += RegisterConvoyShip;
        if (ConvoySliderObj != null)
        {
            ConvoySliderObj.SetActive(false);
        }
    }

    protected void OnDisable()
    {
        EventManager.OnRegisterAlly -= RegisterConvoyShip;
    }

    protected void OnDestroy()
    {
        foreach (Health health in _convoyHealth)
        {
            health.OnHit -= OnConvoyHit;
        }
    }

    protected void RegisterConvoyShip(Transform trans)
    {
        // Allies without a Health component are ignored and do not reveal the slider.
        Health health = trans.GetComponent<Health>();
        if (health != null)
        {
            _convoyHealth.Add(health);
            health.OnHit += OnConvoyHit;
            if (ConvoySliderObj != null)
            {
                ConvoySliderObj.SetActive(true);
            }
        }
    }

    protected void OnConvoyHit()
    {
        float convoyHealth = 0;
        int total = 0;
        for (int i = 0; i < _convoyHealth.Count; i++)
        {
            Health health = _convoyHealth[i];
            // Destroyed ships test equal to null in Unity, so they are left out of both the sum
            // and the count, and the fill is the mean over living ships only.
            if (health != null)
            {
                total++;
                convoyHealth += health.CurrentHealth / health.StartHealth;
            }
        }

        ConvoySlider.fillAmount = convoyHealth / total;
    }
}

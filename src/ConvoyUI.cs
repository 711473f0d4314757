using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Shows one fill bar for every Health registered through OnRegisterAlly. The bar stays hidden
/// until the first one registers.
/// </summary>
public class ConvoyUI : MonoBehaviour
{
    public GameObject ConvoySliderObj;
    public Image ConvoySlider;
    protected List<Health> _enemysHealth = new List<Health>();

    protected void OnEnable()
    {        
        EventManager.OnRegisterAlly += RegisterEnemy;
        if (ConvoySliderObj != null)
        {
            ConvoySliderObj.SetActive(false);
        }
    }

    protected void OnDisable()
    {
        EventManager.OnRegisterAlly -= RegisterEnemy;
    }

    protected void OnDestroy()
    {
        foreach (Health health in _enemysHealth)
        {
            health.OnHit -= OnEnemyHit;
        }
    }

    protected void RegisterEnemy(Transform trans)
    {
        Health health = trans.GetComponent<Health>();
        if (health != null)
        {
            _enemysHealth.Add(health);
            health.OnHit += OnEnemyHit;
            if (ConvoySliderObj != null)
            {
                ConvoySliderObj.SetActive(true);
            }
        }
    }

    protected void OnEnemyHit()
    {
        float enemyHealth = 0;
        int total = 0;
        for (int i = 0; i < _enemysHealth.Count; i++)
        {
            Health health = _enemysHealth[i];
            // Destroyed Health components compare equal to null under Unity's overloaded ==, so
            // they drop out of both the sum and the count.
            if (health != null)
            {
                total++;
                // Each ship adds CurrentHealth / StartHealth, so every ship weighs the same
                // however large its StartHealth is.
                enemyHealth += health.CurrentHealth / health.StartHealth;
            }
        }

        ConvoySlider.fillAmount = enemyHealth / total;
    }
}

using System;
using UnityEngine;

/// <summary>
/// Hit points of a unit. Health starts full on every enable; reaching 0 runs Death once, which
/// raises OnDeath and starts the Death component of the unit.
/// </summary>
public class Health : MonoBehaviour
{
    #region Events

    public event Action OnDeath;
    public event Action OnHit;

    #endregion

    #region Properties

    public float StartHealth
    {
        get { return startHealth; }
        set { startHealth = value; }
    }

    public float CurrentHealth
    {
        get { return currentHealth; }
    }

    /// <summary>
    /// The ship that fired the last hit.
    /// </summary>
    public Transform lastAttacker { get; set; }

    #endregion

    #region Variables

    [SerializeField]
    protected float startHealth = 100;
    protected float currentHealth;

    #endregion

    #region Unity Lifecycle

    protected virtual void OnEnable()
    {
        currentHealth = StartHealth;
        OnHealthChanged();
    }

    #endregion

    #region Methods

    public bool IsAlive()
    {
        return currentHealth > 0;
    }

    public void Damage(float amount)
    {
        TakeDamage(amount);
    }

    /// <summary>
    /// Hits on a dead unit are ignored. The hit that brings health to 0 runs Death.
    /// </summary>
    public void TakeDamage(float amount)
    {
        if (!IsAlive())
        {
            return;
        }

        currentHealth = Mathf.Max(currentHealth - amount, 0);
        OnHealthChanged();

        if (OnHit != null)
        {
            OnHit();
        }

        if (!IsAlive())
        {
            Death();
        }
    }

    /// <summary>
    /// Adds health up to StartHealth.
    /// </summary>
    public void RecoverHealth(float amount)
    {
        currentHealth = Mathf.Min(currentHealth + amount, StartHealth);
        OnHealthChanged();
    }

    public void SetHealth(float value)
    {
        currentHealth = Mathf.Clamp(value, 0, StartHealth);
        OnHealthChanged();
    }

    public void ResetHealth()
    {
        currentHealth = StartHealth;
        OnHealthChanged();
    }

    protected virtual void OnHealthChanged()
    {
    }

    protected virtual void Death()
    {
        if (OnDeath != null)
        {
            OnDeath();
        }

        Death death = GetComponentInChildren<Death>();
        if (death != null)
        {
            death.DoDeath(null);
        }
    }

    #endregion
}

/*
 * Base for mission objective conditions: Begin marks one active, Stop marks it complete and
 * inactive, and UpdateCondition does nothing while inactive. A display registers a callback and an
 * index through SetConditionUpdatedCallback, and ConditionChanged sends that index back. By
 * default a condition takes one display line with no prefixes or suffixes.
 */
using System;
using System.Collections.Generic;

public abstract class ObjectiveCondition
{
    protected bool _active;

    protected bool _complete;

    public Action ConditionFail;

    public Action ConditionSuccess;

    public Action GlobalConditionSuccess;

    public Action GlobalConditionFail;

    public Action<int> OnConditionUpdated;

    private int conditionIndex;

    public bool Active
    {
        get
        {
            return _active;
        }
    }

    public bool Complete
    {
        get
        {
            return _complete;
        }
    }

    /// <summary>
    /// Clears any previously registered display callback.
    /// </summary>
    public virtual void Awake()
    {
        OnConditionUpdated = null;
    }

    public virtual void Begin()
    {
        _active = true;
    }

    public virtual void Stop()
    {
        _complete = true;
        _active = false;
    }

    public virtual void UpdateCondition()
    {
        if (!_active)
        {
            return;
        }
    }

    public virtual void SetConditionUpdatedCallback(Action<int> cb, int index)
    {
        conditionIndex = index;
        OnConditionUpdated = cb;
    }

    protected virtual void ConditionChanged()
    {
        if (OnConditionUpdated != null)
        {
            OnConditionUpdated(conditionIndex);
        }
    }

    public virtual int GetConditionAmount()
    {
        return 1;
    }

    public virtual List<string> GetPrefixes()
    {
        return new List<string>();
    }

    public virtual List<string> GetSuffix()
    {
        return new List<string>();
    }
}

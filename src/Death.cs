/*
 * Runs a death sequence and then calls a one-shot callback. The base DoDeath completes at once,
 * while a subclass can override DoDeath or Complete to finish later. The callback is cleared after
 * it runs.
 */
using System;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using UnityEngine.AI;

public class Death : MonoBehaviour
{
    private System.Action callback;

    public void DoDeath(System.Action cb)
    {
        callback = cb;
        DoDeath();
    }

    protected virtual void DoDeath()
    {
        Complete();
    }

    protected virtual void Complete()
    {
        if(callback != null)
        {
            callback();
        }
        callback = null;
    }
}

using System;
using UnityEngine;

namespace WelbeVel.Pool.Api
{
    /// <summary>
    /// An object a pool hands out. It raises OnReady when it is done and may go back to the pool.
    /// </summary>
    public interface IPoolableItem
    {
        event Action OnReady;

        GameObject GameObject { get; }
    }
}

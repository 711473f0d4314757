using System;
using UnityEngine;
using WelbeVel.Pool.Api;

namespace WelbeVel.Pool.Impl
{
    /// <summary>
    /// Base of pooled objects. It uses no Unity message of its own, so subclasses are free to
    /// declare Awake, OnEnable or Update. The pool calls ResetState when it hands the item out;
    /// the item calls Ready when it is done.
    /// </summary>
    public class PoolableItem : MonoBehaviour, IPoolableItem
    {
        public event Action OnReady;

        /// <summary>
        /// True from the moment the pool hands the item out until it calls Ready.
        /// </summary>
        protected bool _isEnabled;
        protected bool _isAlive;

        public bool IsAlive
        {
            get { return _isAlive; }
        }

        public Transform Transform
        {
            get { return transform; }
        }

        public GameObject GameObject
        {
            get { return gameObject; }
        }

        /// <summary>
        /// Brings the item back to the state of a fresh one taken from the pool.
        /// </summary>
        public virtual void ResetState()
        {
            _isEnabled = true;
            _isAlive = true;
        }

        /// <summary>
        /// Marks the item done and lets its listeners (its pool first) take it back.
        /// </summary>
        protected void Ready()
        {
            _isEnabled = false;
            _isAlive = false;

            if (OnReady != null)
            {
                OnReady();
            }
        }
    }
}

using System.Collections.Generic;
using UnityEngine;
using WelbeVel.Pool.Api;

namespace WelbeVel.Pool.Impl
{
    /// <summary>
    /// Keeps instances of one prefab as children, inactive until they are popped. An item goes
    /// back to the pool when it raises OnReady. A resizable pool grows when every item is out.
    /// </summary>
    public class PoolBase : MonoBehaviour
    {
        protected PoolableItem _prefab;
        protected bool _resizable;

        protected Queue<PoolableItem> _available = new Queue<PoolableItem>();

        /// <summary>
        /// Creates capacity inactive instances of prefab.
        /// </summary>
        public virtual void Instantiation(PoolableItem prefab, int capacity, bool resizable)
        {
            _prefab = prefab;
            _resizable = resizable;

            for (int i = 0; i < capacity; i++)
            {
                _available.Enqueue(CreateItem());
            }
        }

        /// <summary>
        /// Takes an item out of the pool, active when activate is set. Null when the pool is
        /// empty and may not grow.
        /// </summary>
        public virtual IPoolableItem Pop(bool activate)
        {
            PoolableItem item = null;
            while (item == null && _available.Count > 0)
            {
                item = _available.Dequeue();
            }

            if (item == null)
            {
                if (!_resizable || _prefab == null)
                {
                    Debug.LogWarning("Pool " + name + " is empty");
                    return null;
                }
                item = CreateItem();
            }

            item.ResetState();
            if (activate)
            {
                item.gameObject.SetActive(true);
            }
            return item;
        }

        protected virtual PoolableItem CreateItem()
        {
            PoolableItem item = Instantiate(_prefab, transform);
            item.gameObject.SetActive(false);
            item.OnReady += () => Push(item);
            return item;
        }

        protected virtual void Push(PoolableItem item)
        {
            if (item == null || _available.Contains(item))
                return;

            item.gameObject.SetActive(false);
            _available.Enqueue(item);
        }
    }
}

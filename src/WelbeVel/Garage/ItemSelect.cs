using System.Collections.Generic;
using UnityEngine;

namespace WelbeVel.Garage
{
    /// <summary>
    /// Browses a list of scene items one at a time: the current item is shown, the others are
    /// hidden. Each selector registers under its ID, so screens that are not wired to it in the
    /// inspector can still find it with GetInstance.
    /// </summary>
    public class ItemSelect<T> : MonoBehaviour where T : Component
    {
        private static Dictionary<string, ItemSelect<T>> _instances = new Dictionary<string, ItemSelect<T>>();

        [Header("Select")]
        public string ID;
        public List<T> Items = new List<T>();
        public bool CanLoop = true;

        protected int _currentIndex = -1;

        public event System.Action OnItemChanged;

        public T CurrentItem
        {
            get
            {
                if (_currentIndex < 0 || _currentIndex >= Items.Count)
                    return null;

                return Items[_currentIndex];
            }
        }

        /// <summary>
        /// The selector registered under id. One that has not run its Awake yet is found in the
        /// scene.
        /// </summary>
        public static ItemSelect<T> GetInstance(string id)
        {
            ItemSelect<T> instance;
            if (_instances.TryGetValue(id, out instance) && instance != null)
                return instance;

            foreach (var item in FindObjectsOfType<ItemSelect<T>>())
            {
                if (item.ID == id)
                    return item;
            }
            return null;
        }

        protected virtual void Awake()
        {
            if (!string.IsNullOrEmpty(ID))
            {
                _instances[ID] = this;
            }
        }

        protected virtual void Start()
        {
            SetItem(GetStartIndex());
        }

        protected virtual void OnDestroy()
        {
            ItemSelect<T> instance;
            if (!string.IsNullOrEmpty(ID) && _instances.TryGetValue(ID, out instance) && instance == this)
            {
                _instances.Remove(ID);
            }
        }

        /// <summary>
        /// The item selected when the selector starts.
        /// </summary>
        protected virtual int GetStartIndex()
        {
            return 0;
        }

        public virtual void Next()
        {
            if (_currentIndex + 1 < Items.Count)
                SetItem(_currentIndex + 1);
            else if (CanLoop)
                SetItem(0);
        }

        public virtual void Previous()
        {
            if (_currentIndex - 1 >= 0)
                SetItem(_currentIndex - 1);
            else if (CanLoop)
                SetItem(Items.Count - 1);
        }

        public virtual void SetItem(int index)
        {
            if (index < 0 || index >= Items.Count)
                return;

            _currentIndex = index;
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i] != null)
                {
                    Items[i].gameObject.SetActive(i == _currentIndex);
                }
            }
            ItemChanged();
        }

        protected virtual void ItemChanged()
        {
            if (OnItemChanged != null)
            {
                OnItemChanged();
            }
        }
    }
}

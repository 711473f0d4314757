using UnityEngine;

namespace WelbeVel
{
    /// <summary>
    /// Shows one page at a time. The pages are the Pages list, or the children when it is empty.
    /// It has no Unity messages of its own, so subclasses are free to declare theirs; the scene
    /// decides which page shows first. Going past the last page hides them all.
    /// </summary>
    public class UIPageSequence : MonoBehaviour
    {
        [SerializeField]
        protected GameObject[] Pages;

        protected int _currentPage;

        public virtual void Next()
        {
            SkipTo(_currentPage + 1);
        }

        /// <summary>
        /// Shows only the page at the index; an index past the end hides all pages.
        /// </summary>
        public virtual void SkipTo(int index)
        {
            _currentPage = Mathf.Max(index, 0);

            if (Pages == null || Pages.Length == 0)
            {
                Pages = new GameObject[transform.childCount];
                for (int i = 0; i < Pages.Length; i++)
                {
                    Pages[i] = transform.GetChild(i).gameObject;
                }
            }

            for (int i = 0; i < Pages.Length; i++)
            {
                if (Pages[i] != null)
                    Pages[i].SetActive(i == _currentPage);
            }
        }
    }
}

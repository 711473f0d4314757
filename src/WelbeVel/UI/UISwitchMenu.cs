using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace WelbeVel.UI
{
    public class UISwitchMenu : UIToggleGroup
    {
        [Header("UI Text")]
        public PageExpressionInfo[] PageExpressions;

        [Header("Menus")]
        public RectTransform[] Menus;

        [HideInInspector]
        public RectTransform CurrentMenu;

        [System.Serializable]
        public class IndexEvent : UnityEvent<int> { }

        [Space]
        public IndexEvent OnIndexChanged;

        protected override int MaxSelection { get { return Mathf.Max(UIButtons.Length, Menus.Length); } }

        public virtual void DisableAllMenus()
        {
            for (int i = 0; i < Menus.Length; i++)
            {
                RectTransform rectTransform = Menus[i];
                if (rectTransform == null)
                    continue;

                rectTransform.gameObject.SetActive(false);
            }
        }

        public override void SetSelection(int index)
        {
            base.SetSelection(index);

            if (Menus == null)
                return;

            for (int i = 0; i < Menus.Length; i++)
            {
                RectTransform menu = Menus[i];
                if (menu == null)
                    continue;

                menu.gameObject.SetActive(i == SelectedIndex);
                MenuUtilitys.InterfaceFunctionCall(menu, (i == SelectedIndex) ? MenuState.Show : MenuState.Hide);
            }

            if (index >= 0 && index < Menus.Length)
            {
                CurrentMenu = Menus[index];
            }

            if (OnIndexChanged != null)
                OnIndexChanged.Invoke(index);

            SetPageText(index, PageExpressions);
        }

        public virtual void SetPageText(int index, PageExpressionInfo pageExpressionInfo)
        {
            if (pageExpressionInfo == null || pageExpressionInfo.PageText == null)
                return;

            string newPageText = pageExpressionInfo.PageExpression.Replace("{Current}", (index + 1).ToString());
            newPageText = newPageText.Replace("{Total}", this.MaxSelection.ToString());
            newPageText = newPageText.Replace("{CurrentName}", this.CurrentMenu.name);

            pageExpressionInfo.PageText.text = newPageText;
        }

        public virtual void SetPageText(int index, PageExpressionInfo[] pageExpressionInfo)
        {
            foreach (var info in pageExpressionInfo)
            {
                SetPageText(index, info);
            }
        }
    }
}

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.UI
{
    /// <summary>
    /// Shows and hides the menus of its scene by name. It keeps the current menu and the ones it
    /// replaced, so closing the current menu can go back to the previous one. One message box
    /// menu shows texts on top of the rest.
    /// </summary>
    [AddComponentMenu("WelbeVel/UI/Menu Manager", 0)]
    public class MenuManager : MonoBehaviour
    {
        private static MenuManager _instance;

        /// <summary>
        /// A menu asked for in a scene that is not loaded yet; the MenuManager of that scene opens
        /// it in its Start.
        /// </summary>
        private static string _pendingMenu;
        private static string _pendingScene;

        public static MenuManager Instance
        {
            get { return _instance; }
        }

        [Header("Menus")]
        public List<MenuInfo> Menus = new List<MenuInfo>();

        /// <summary>
        /// Opened in Start, with every other menu hidden. Left empty, the menus keep the state
        /// the scene gives them.
        /// </summary>
        [MenuName]
        public string StartMenu;

        [Header("Message Box")]
        [MenuName]
        public string MessageBoxMenu = "MessageBox";
        public Text MessageBoxTitle;
        public Text MessageBoxText;
        public UIButton MessageBoxOkayButton;

        protected MenuInfo _currentMenu;
        protected Stack<MenuInfo> _previousMenus = new Stack<MenuInfo>();

        protected virtual void Awake()
        {
            _instance = this;

            if (MessageBoxOkayButton != null)
            {
                MessageBoxOkayButton.onClick.AddListener(CloseMessageBox);
            }
        }

        protected virtual void Start()
        {
            if (!string.IsNullOrEmpty(StartMenu))
            {
                for (int i = 0; i < Menus.Count; i++)
                {
                    if (Menus[i] != null && Menus[i].MenuRect != null)
                    {
                        Menus[i].MenuRect.gameObject.SetActive(false);
                    }
                }
                OpenMenu(StartMenu, false, true);
            }

            if (!string.IsNullOrEmpty(_pendingMenu) && gameObject.scene.name == _pendingScene)
            {
                string menu = _pendingMenu;
                _pendingMenu = null;
                _pendingScene = null;
                OpenMenu(menu, false, true);
            }
        }

        protected virtual void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }

        /// <summary>
        /// Opens the menu now when its scene holds the current MenuManager, otherwise as soon as
        /// the MenuManager of that scene starts. Loading the scene is up to the caller.
        /// </summary>
        public static void OpenMenuInScene(string menu, string scene)
        {
            if (_instance != null && _instance.gameObject.scene.name == scene)
            {
                _instance.OpenMenu(menu, false, true);
                return;
            }
            _pendingMenu = menu;
            _pendingScene = scene;
        }

        protected MenuInfo GetMenu(string name)
        {
            return Menus.Find(x => x != null && x.Name == name);
        }

        /// <summary>
        /// Shows the named menu. keepPrevious leaves the current menu visible underneath;
        /// otherwise it is hidden. setCurrent makes the menu the current one and remembers the one
        /// before it; a popup opened without it leaves the current menu as it was.
        /// </summary>
        public virtual MenuInfo OpenMenu(string name, bool keepPrevious, bool setCurrent)
        {
            MenuInfo menu = GetMenu(name);
            if (menu == null)
            {
                Debug.LogWarning("MenuManager: no menu named " + name);
                return null;
            }

            if (!keepPrevious && _currentMenu != null && _currentMenu != menu)
            {
                Hide(_currentMenu);
            }

            Show(menu, keepPrevious);

            if (setCurrent && _currentMenu != menu)
            {
                if (_currentMenu != null)
                {
                    _previousMenus.Push(_currentMenu);
                }
                _currentMenu = menu;
            }
            return menu;
        }

        /// <summary>
        /// Hides the named menu. Closing the current menu goes back to the previous one.
        /// </summary>
        public virtual void CloseMenu(string name)
        {
            MenuInfo menu = GetMenu(name);
            if (menu == null)
                return;

            if (menu == _currentMenu)
            {
                CloseCurrentMenu(true);
                return;
            }
            Hide(menu);
        }

        /// <summary>
        /// Hides the current menu; the previous one becomes current again and is shown when
        /// showPrevious is set.
        /// </summary>
        public virtual void CloseCurrentMenu(bool showPrevious)
        {
            if (_currentMenu == null)
                return;

            Hide(_currentMenu);
            _currentMenu = (_previousMenus.Count > 0) ? _previousMenus.Pop() : null;

            if (showPrevious && _currentMenu != null)
            {
                Show(_currentMenu, false);
            }
        }

        /// <summary>
        /// Shows the message box menu on top of the current menu with the given texts.
        /// </summary>
        public virtual void MessageBox(string message, string title, MessageType type)
        {
            if (MessageBoxTitle != null)
            {
                MessageBoxTitle.text = title;
            }
            if (MessageBoxText != null)
            {
                MessageBoxText.text = message;
            }
            if (MessageBoxOkayButton != null)
            {
                MessageBoxOkayButton.gameObject.SetActive(type == MessageType.Okay);
            }
            OpenMenu(MessageBoxMenu, true, false);
        }

        protected void CloseMessageBox()
        {
            CloseMenu(MessageBoxMenu);
        }

        protected virtual void Show(MenuInfo menu, bool onTop)
        {
            if (menu.MenuRect == null)
                return;

            menu.MenuRect.gameObject.SetActive(true);
            if (onTop)
            {
                menu.MenuRect.SetAsLastSibling();
            }
            MenuUtilitys.InterfaceFunctionCall(menu.MenuRect, MenuState.Show);
        }

        protected virtual void Hide(MenuInfo menu)
        {
            if (menu.MenuRect == null)
                return;

            menu.MenuRect.gameObject.SetActive(false);
            MenuUtilitys.InterfaceFunctionCall(menu.MenuRect, MenuState.Hide);
        }
    }
}

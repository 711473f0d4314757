/*
 * Basic IScreen that shows or hides itself by activating or deactivating its own GameObject and
 * records the result in IsShowing.
 */
using UnityEngine;

using WelbeVel.InfoScreens.Api;

namespace WelbeVel.InfoScreens.Impl {
    public class InfoScreen : MonoBehaviour, IScreen {

        public bool IsShowing { get { return _isShowing; } }

        protected bool _isShowing               = false;

        public virtual void Hide() {
            _isShowing              = false;
            gameObject.SetActive( false );
        }

        public virtual void Show() {
            _isShowing              = true;
            gameObject.SetActive( true );
        }

    }
}

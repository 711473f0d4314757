/*
 * Single global manager holding one registered IState and a shown flag. Show switches the
 * inherited state machine to the registered state and Hide switches it to null; Toggle picks
 * between them from the flag.
 */
using WelbeVel.InfoScreens.Api;
using WelbeVel.States.Api;
using WelbeVel.States.Impl.Unity;

namespace WelbeVel.InfoScreens.Impl {
    public class InfoScreenManager : StateMachineBase, IShowable {

        private static InfoScreenManager _instance;

        /// <summary>
        /// Null until the first manager's Awake has run.
        /// </summary>
        public static InfoScreenManager Instance {
            get {
                return _instance;
            }
        }

        public bool IsShowing { get { return _isShowing; } }

        protected bool _isShowing               = false;

        protected virtual void Awake() {
            // A second manager destroys its object and leaves the instance as it is.
            if( _instance != null ) {
                Destroy( gameObject );
                return;
            }

            _instance               = this;
        }

        public void Toggle() {
            if( _isShowing == false ) {
                Show();
            }
            else {
                Hide();
            }
        }

        public virtual void Show() {
            _isShowing              = true;
            SwitchState( _currentState );
        }

        public virtual void Hide() {
            _isShowing              = false;
            SwitchState( null );
        }

        public virtual void SetCurrentState( IState state ) {
            // Only records the state; it is not entered here even while showing, and
            // InfoOverlay.DelayedCall handles that case by calling Show itself.
            _currentState           = state;
        }
    }

}

/*
 * Overlay state machine with four states: hide and show for OverlayScreen, and a reusable hide and
 * show pair that SwitchScreen repoints at the page chosen by _index. Show starts again from the
 * first page, while Next and Prev move one page and clamp at both ends. Half a second after
 * enabling, the object registers itself as InfoScreenManager's current state, whose Enter and Exit
 * map to Show and Hide.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


using WelbeVel.States.Api;
using WelbeVel.States.Impl.Unity;
using WelbeVel.InfoScreens.Api;

namespace WelbeVel.InfoScreens.Impl {
    public class InfoOverlayMultipleScreens : StateMachineBase, IShowable, IState, INext, IPrev {

        /// <summary>
        /// These match the AddState order in Awake: overlay hide and show, then page hide and show.
        /// </summary>
        public const int HideOverlay                        = 0;
        public const int ShowOverlay                        = 1;
        public const int HideScreen                         = 2;
        public const int ShowScreen                         = 3;

        public InfoScreen OverlayScreen;
        public InfoScreen[] Screens;

        public bool IsShowing { get { return _isShowing; } }

        protected IScreen[] _screens;
        protected IScreen _currentScreen;
        protected IScreen _overlayScreen;

        protected HideState _hideState;
        protected ShowState _showState;

        protected int _index                                = 0;
        protected bool _isShowing                           = false;

        protected virtual void Awake() {
            if( OverlayScreen == null ) {
                throw new NullReferenceException( "OverlayScreen" );
            }
            _overlayScreen = OverlayScreen.GetComponent<IScreen>();

            if( Screens == null ) {
                throw new NullReferenceException( "Screens" );
            }

            if( Screens.Length == 0 ) {
                throw new IndexOutOfRangeException( "Screens" );
            }

            // An entry stays null when its Screens slot is empty or has no IScreen component.
            _screens        = new IScreen[Screens.Length];
            for( var i = 0; i < Screens.Length; i++ ) {
                var screen = Screens[i];
                if( screen != null ) {
                    var iScreen = screen.GetComponent<IScreen>();
                    if( iScreen != null ) {
                        _screens[i] = iScreen;
                    }
                }
            }

            var hideState = new HideState( _overlayScreen );
            var showState = new ShowState( _overlayScreen );

            // The page pair starts on the first page and is later retargeted by SwitchScreen
            // instead of being replaced.
            _hideState      = new HideState( _screens[_index] );
            _showState      = new ShowState( _screens[_index] );

            AddState( hideState );
            AddState( showState );

            AddState( _hideState );
            AddState( _showState );
        }

        protected virtual void OnEnable() {
            Invoke( "DelayedCall", 0.5f );
        }

        protected void DelayedCall() {
            InfoScreenManager.Instance.SetCurrentState( this );
        }

        protected void KeepInBounds() {
            // With three screens, Next from index 2 stays at 2 and Prev from 0 stays at 0, and
            // SwitchScreen then shows the same page again.
            _index =  Mathf.Clamp( _index, 0, Screens.Length - 1 );
        }

        protected void SwitchScreen() {
            // Leaves the old page through its hide state before retargeting both states and
            // entering show on the new page.
            SwitchState( HideScreen );
            _currentScreen      = _screens[_index];

            _hideState.SetScreen( _currentScreen );
            _showState.SetScreen( _currentScreen );
            SwitchState( ShowScreen );
        }

        public virtual void Hide() {
            _isShowing          = false;
            SwitchState( _hideState );
            SwitchState( HideOverlay );
        }

        public virtual void Show() {
            _isShowing          = true;
            // Resets to the first page each time the overlay is shown.
            _index              = 0;
            SwitchScreen();
            SwitchState( ShowOverlay );
            SwitchState( _showState );
        }

        public virtual void Enter() {
            Show();

        }

        public virtual void Execute() {
            
        }

        public virtual void Exit() {
            Hide();

        }

        public virtual void Next() {
            _index++;
            KeepInBounds();
            SwitchScreen();
        }

        public virtual void Prev() {
            _index--;
            KeepInBounds();
            SwitchScreen();
        }

    }
}

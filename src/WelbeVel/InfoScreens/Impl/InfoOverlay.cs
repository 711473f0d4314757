/*
 * State machine with a hide state and a show state on one IScreen, which also acts as an IState so
 * InfoScreenManager can run it. Once enabled it waits two end-of-frame yields, registers itself as
 * the manager's current state and then matches its visibility to the manager's IsShowing. Enter
 * and Exit map to Show and Hide.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using WelbeVel.States.Api;
using WelbeVel.States.Impl.Unity;
using WelbeVel.InfoScreens.Api;

namespace WelbeVel.InfoScreens.Impl {

    public class InfoOverlay : StateMachineBase, IShowable, IState {

        /// <summary>
        /// The values follow the order the states are added in Awake: hide first, then show.
        /// </summary>
        public const int HideValue                      = 0;
        public const int ShowValue                      = 1;

        public InfoScreen Screen;
        public string AnalyticsScreenID;

        public bool IsShowing { get { return _isShowing; } }

        protected bool _isShowing                       = false;

        protected IScreen _screen;

        protected virtual void Awake() {

            if( Screen == null ) {
                throw new NullReferenceException( "Screen" );
            }

            _screen = Screen.GetComponent<IScreen>();

            var hideState = new HideState( _screen );
            var showState = new ShowState( _screen );

            AddState( hideState );
            AddState( showState );
        }

        protected virtual void OnEnable() {
            // Started by method name, so DelayCall must keep that exact name.
            StartCoroutine( "DelayCall" );
        }

        protected virtual void OnDisable() {
            if( _isShowing ) {
                Hide();
            }
        }

        IEnumerator DelayCall() {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            DelayedCall();
        }

        /// <summary>
        /// For example, a shown manager and a hidden overlay call Show; a hidden manager and a
        /// shown overlay call Hide; matching flags change nothing.
        /// </summary>
        protected virtual void DelayedCall() {
            InfoScreenManager.Instance.SetCurrentState( this );
            if( InfoScreenManager.Instance.IsShowing && _isShowing == false ) {
                Show();
            }
            else if( InfoScreenManager.Instance.IsShowing == false && _isShowing ) {
                Hide();
            }
        }

        public virtual void Hide() {
            _isShowing = false;
            SwitchState( HideValue );
        }

        public virtual void Show() {
            _isShowing = true;
            SwitchState( ShowValue );
        }

        public virtual void Enter() {
            Show();

        }

        public virtual void Execute() {

        }

        public virtual void Exit() {
            Hide();

        }

    }

}

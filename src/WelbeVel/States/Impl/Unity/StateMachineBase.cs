using System.Collections.Generic;

using UnityEngine;

using WelbeVel.States.Api;

namespace WelbeVel.States.Impl.Unity {
    /// <summary>
    /// Holds states by the order they were added and runs one at a time: switching exits the
    /// running state, enters the new one and executes it every frame. The running state is kept
    /// apart from _currentState, the last state switched to, which stays set when the machine is
    /// switched to null, so subclasses can enter it again later.
    /// </summary>
    public class StateMachineBase : MonoBehaviour {

        protected List<IState> _states          = new List<IState>();
        protected IState _currentState;

        private IState _runningState;

        public void AddState( IState state ) {
            _states.Add( state );
        }

        public void SwitchState( int index ) {
            if( index < 0 || index >= _states.Count ) {
                Debug.LogWarning( name + ": no state " + index );
                return;
            }
            SwitchState( _states[index] );
        }

        /// <summary>
        /// null only exits the running state.
        /// </summary>
        public void SwitchState( IState state ) {
            var oldState            = _runningState;
            _runningState           = null;
            if( oldState != null ) {
                oldState.Exit();
            }

            if( state != null ) {
                _currentState       = state;
                _runningState       = state;
                state.Enter();
            }
        }

        void Update() {
            if( _runningState != null ) {
                _runningState.Execute();
            }
        }

    }
}

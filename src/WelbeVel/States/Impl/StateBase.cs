using WelbeVel.States.Api;

namespace WelbeVel.States.Impl {
    /// <summary>
    /// A state that does nothing until a subclass overrides the step it needs.
    /// </summary>
    public abstract class StateBase : IState {

        public StateBase() {
        }

        public virtual void Enter() {
        }

        public virtual void Execute() {
        }

        public virtual void Exit() {
        }

    }
}

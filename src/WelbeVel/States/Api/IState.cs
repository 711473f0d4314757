/*
 * StateMachineBase calls Enter on a switch, Execute every frame, and Exit when leaving the state.
 */
namespace WelbeVel.States.Api {
    public interface IState {

        void Enter();
        void Execute();
        void Exit();

    }
}

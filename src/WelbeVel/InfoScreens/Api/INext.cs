/*
 * Declares a single Next step with no arguments or result.
 */
namespace WelbeVel.InfoScreens.Api {
    public interface INext {

        void Next();

    }
}

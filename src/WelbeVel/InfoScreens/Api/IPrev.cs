/*
 * Declares a single Prev step with no arguments or result.
 */
namespace WelbeVel.InfoScreens.Api {
    public interface IPrev {

        void Prev();

    }
}

/*
 * Names three camera transitions, numbered zero to two by order.
 */
namespace Crashers {
    public enum CameraTransitionId
    {
        Middle,
        Right,
        Crash,
    }
}

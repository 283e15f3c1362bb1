/*
 * Lists two input modes, touch and mouse.
 */
namespace MimeNo.MainCore.View
{
    public enum InputModes
    {
        Touch,
        Mouse
    }
}

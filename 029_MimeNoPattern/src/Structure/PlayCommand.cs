/*
 * Playback commands with explicit values 0 to 3, carried by PlayRoutedEventHandler.
 */
namespace MimeNo.Pattern.Structure
{
    public enum PlayCommand
    {
        Play = 0,
        Stop = 1,
        Pause = 2,
        Nil = 3
    }
}

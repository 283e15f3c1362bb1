/*
 * A handler that receives the sender and a DrumPlayingEvent value.
 */
namespace MimeNo.Pattern.Structure
{
    public delegate void PlayingRoutedEventHandler(object sender, DrumPlayingEvent playingEvent);
}

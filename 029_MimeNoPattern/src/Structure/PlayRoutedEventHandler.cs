/*
 * A handler that receives the sender and the requested PlayCommand.
 */
namespace MimeNo.Pattern.Structure
{
    public delegate void PlayRoutedEventHandler(object sender, PlayCommand playCommand);
}

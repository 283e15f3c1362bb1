/*
 * Names which stroke attribute one undoable attribute change altered.
 */
namespace Whiteboard2.Core.UndoRedo
{
    public enum StrokeAttributeChangeType
    {
        StrokeSize,
        Color,
        Fill
    }
}

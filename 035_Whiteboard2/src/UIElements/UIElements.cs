// Namespace imported by ResizeThumb.cs; no type in it is used.
namespace Whiteboard2.UIElements
{
}

// Namespace imported by CommandStack.cs; no type in it is used.
namespace Whiteboard2.Geo.Evaluation
{
}

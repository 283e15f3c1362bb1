// Namespace imported by Welbero.cs; no type in it is used.
namespace Whiteboard2.Geo.Evaluation
{
}

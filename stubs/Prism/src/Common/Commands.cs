// Stand-in for Prism (Prism.Core): the files import Prism.Commands but use none of its types (their
// commands come from WpfFrame.Commands), so the namespace holds only this placeholder.
namespace Prism.Commands
{
    internal static class NamespacePlaceholder
    {
    }
}

// The view models import these namespaces but use nothing from them, and no part holds them; these
// internal types only make the namespaces exist, so the imports resolve.
namespace Music.HttpClient2.ClassPlan
{
    internal static class NamespaceHolder
    {
    }
}

namespace Music.HttpClient2.Http
{
    internal static class NamespaceHolder
    {
    }
}

namespace Music.HttpClient2.Quadeno
{
    internal static class NamespaceHolder
    {
    }
}

namespace Music.HttpClient2.Helper
{
    internal static class NamespaceHolder
    {
    }
}

namespace Music.Net.Http
{
    internal static class NamespaceHolder
    {
    }
}

namespace MimeNo.MemoryData
{
    internal static class NamespaceHolder
    {
    }
}

namespace MimeNo.MainCore.Log.Singletons
{
    // Callers import this namespace but use nothing from it; this internal type only makes the
    // namespace exist in the assembly.
    internal static class NamespaceHolder
    {
    }
}

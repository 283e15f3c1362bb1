namespace Music.Staff.Arguments
{
    // BarSplitView.xaml.cs (027) imports this namespace but uses nothing from it; this internal
    // type only makes the namespace exist in the assembly.
    internal static class NamespaceHolder
    {
    }
}

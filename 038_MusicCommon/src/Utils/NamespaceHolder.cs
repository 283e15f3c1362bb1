namespace Music.Common.Utils
{
    // The parts import this namespace (ScoreDrawer.cs, ScorePlayer.cs) but use nothing from it;
    // this internal type only makes the namespace exist in the assembly.
    internal static class NamespaceHolder
    {
    }
}

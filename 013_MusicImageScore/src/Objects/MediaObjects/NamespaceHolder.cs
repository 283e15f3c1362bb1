namespace Music.MusicXml.Objects.MediaObjects
{
    // ScoreDrawer.cs imports this namespace but uses nothing from it, and no other part holds it;
    // this internal type only makes the namespace exist.
    internal static class NamespaceHolder
    {
    }
}

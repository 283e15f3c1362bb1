// Stand-in for the BASS.NET add-ons BassMidi and BassEnc and the Misc namespace: nothing is
// loaded, LoadMe and FreeMe only report success.
namespace Un4seen.Bass.AddOn.Midi
{
    public static class BassMidi
    {
        public static bool LoadMe(string path) => true;
        public static bool FreeMe() => true;
    }
}

namespace Un4seen.Bass.AddOn.Enc
{
    public static class BassEnc
    {
        public static bool LoadMe(string path) => true;
        public static bool FreeMe() => true;
    }
}

namespace Un4seen.Bass.Misc
{
    /// <summary>Stand-in: the namespace is imported by DeviceRetriever; nothing in it is used.</summary>
    internal static class NamespaceHolder
    {
    }
}

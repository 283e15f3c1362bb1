using Un4seen.Bass;
using Un4seen.Bass.Misc;

namespace Music.Audio2.SoundPlay
{
    /// <summary>
    /// Thin wrapper so callers can list devices without touching the Bass API directly.
    /// </summary>
    public static class DeviceRetriever
    {
        /// <summary>
        /// return list of sound card devices
        /// </summary>
        public static BASS_DEVICEINFO[] GetDeviceList()
        {
            return Bass.BASS_GetDeviceInfos();
        }
    }
}

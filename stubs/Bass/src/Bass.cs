// Stand-in for BASS.NET (Un4seen.Bass): a device library that cannot be had here. It loads no
// native library and plays no sound; it keeps only the device state that BassNetInitializer and
// DeviceRetriever call: one "No sound" device, BASS_Init/BASS_SetDevice and the last error code.
using System;

namespace Un4seen.Bass
{
    public static class BassNet
    {
        /// <summary>Stand-in: registration is not checked by this stand-in and unlocks nothing.</summary>
        public static void Registration(string eMail, string registrationKey)
        {
        }
    }

    public static class Bass
    {
        private static readonly object Sync = new object();
        private static readonly BASS_DEVICEINFO[] Devices = { new BASS_DEVICEINFO("No sound", null, true) };
        private static readonly bool[] Initialized = new bool[Devices.Length];
        private static int _currentDevice = -1;
        private static BASSError _lastError = BASSError.BASS_OK;

        public static bool LoadMe(string path) => true;

        public static bool FreeMe()
        {
            lock (Sync)
            {
                Array.Clear(Initialized);
                _currentDevice = -1;
                return true;
            }
        }

        public static BASS_DEVICEINFO[] BASS_GetDeviceInfos() => (BASS_DEVICEINFO[])Devices.Clone();

        public static BASSError BASS_ErrorGetCode() => _lastError;

        /// <summary>-1 is the default device (the first enabled one).</summary>
        public static bool BASS_Init(int device, int freq, BASSInit flags, IntPtr win)
        {
            lock (Sync)
            {
                if (device == -1) device = Array.FindIndex(Devices, d => d.IsEnabled);
                if (device < 0 || device >= Devices.Length || !Devices[device].IsEnabled) return Fail(BASSError.BASS_ERROR_DEVICE);
                if (Initialized[device]) return Fail(BASSError.BASS_ERROR_ALREADY);
                Initialized[device] = true;
                _currentDevice = device;
                return Ok();
            }
        }

        public static bool BASS_SetDevice(int device)
        {
            lock (Sync)
            {
                if (device < 0 || device >= Devices.Length) return Fail(BASSError.BASS_ERROR_DEVICE);
                if (!Initialized[device]) return Fail(BASSError.BASS_ERROR_INIT);
                _currentDevice = device;
                return Ok();
            }
        }

        private static bool Ok()
        {
            _lastError = BASSError.BASS_OK;
            return true;
        }

        private static bool Fail(BASSError error)
        {
            _lastError = error;
            return false;
        }
    }

    public class BASS_DEVICEINFO
    {
        public BASS_DEVICEINFO(string name, string driver, bool isEnabled)
        {
            this.name = name;
            this.driver = driver;
            IsEnabled = isEnabled;
        }

        public string name;
        public string driver;
        public bool IsEnabled { get; }
    }

    public enum BASSInit
    {
        BASS_DEVICE_DEFAULT,
        BASS_DEVICE_DSOUND
    }

    public enum BASSError
    {
        BASS_OK = 0,
        BASS_ERROR_MEM,
        BASS_ERROR_DRIVER,
        BASS_ERROR_FORMAT,
        BASS_ERROR_INIT,
        BASS_ERROR_ALREADY,
        BASS_ERROR_DEVICE,
        BASS_ERROR_BUSY
    }
}

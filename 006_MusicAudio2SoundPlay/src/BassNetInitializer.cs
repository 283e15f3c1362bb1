/*
 * Loads the native BASS audio library and its MIDI and encoder add-ons from a folder under the
 * application base directory that matches the process bitness. Loading happens at most once, under
 * a lock and a flag that FreeBassLib clears again. The static constructor triggers the load on
 * first use of any member, so the device methods always run after the libraries are in place.
 * InitializeDevice opens an output device at 44100 Hz and turns BASS error codes into exceptions.
 * The lookup methods map a driver id or a name to its index in the device info list, and
 * SetDeviceByIndex initializes a device on demand before selecting it.
 */
using System;
using System.IO;
using System.Linq;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Enc;
using Un4seen.Bass.AddOn.Midi;

namespace Music.Audio2.SoundPlay
{
    public static class BassNetInitializer
    {
        /// <summary>
        /// Lets LoadBassLib and FreeBassLib check and change Initialized together with their load
        /// and free calls, as one step.
        /// </summary>
        private static readonly object LockObject;
        private static bool Initialized { get; set; }
        /// <summary>
        /// Runs before the first access to any member. An exception here, such as a missing folder,
        /// surfaces as TypeInitializationException, and the class cannot be used afterwards.
        /// </summary>
        static BassNetInitializer() 
        {
            LockObject = new object();
            LoadBassLib();
        }

        public static void LoadBassLib()
        {
            lock (LockObject)
            {
                // Repeated calls return early, so loading stays idempotent until FreeBassLib
                // resets the flag.
                if (Initialized)
                {
                    return;
                }
                // LoadMe receives the folder path with a trailing backslash, e.g.
                // C:\App\Bass\x64\.
                var path = GetDllPath() + "\\";
                Un4seen.Bass.BassNet.Registration("registrant@mail.example", "REGISTRATION_KEY");
                Un4seen.Bass.Bass.LoadMe(path);
                Un4seen.Bass.AddOn.Midi.BassMidi.LoadMe(path);
                Un4seen.Bass.AddOn.Enc.BassEnc.LoadMe(path);
                Initialized = true;
            }
        }

        private static string GetDllPath()
        {
            // IntPtr.Size is 4 in a 32-bit process, which selects Bass\x86, and 8 in a 64-bit
            // process, which selects Bass\x64. For example, base directory C:\App\ in a 64-bit
            // process gives C:\App\Bass\x64.
            var dllPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, (IntPtr.Size == 4) ? "Bass\\x86" : "Bass\\x64");
            if (!Directory.Exists(dllPath))
            {
                throw new ApplicationException("无法初始化 Bass 运行库,指定的路径不存在\r\n." + dllPath);
            }
            // The three DLLs are checked in turn, and the first missing one throws with its full
            // path.
            var file = Path.Combine(dllPath, "bass.dll");
            if (!File.Exists(file))
            {
                throw new ApplicationException("无法初始化 Bass 运行库,缺少文件 " + file);
            }
            file = Path.Combine(dllPath, "bassenc.dll");
            if (!File.Exists(file))
            {
                throw new ApplicationException("无法初始化 Bass 运行库,缺少文件 " + file);
            }
            file = Path.Combine(dllPath, "bassmidi.dll");
            if (!File.Exists(file))
            {
                throw new ApplicationException("无法初始化 Bass 运行库,缺少文件 " + file);
            }
            return dllPath;
        }

        public static void FreeBassLib()
        {
            lock (LockObject)
            {
                // Freeing when nothing is loaded does nothing.
                if (!Initialized)
                {
                    return;
                }
                Un4seen.Bass.Bass.FreeMe();
                Un4seen.Bass.AddOn.Midi.BassMidi.FreeMe();
                Un4seen.Bass.AddOn.Enc.BassEnc.FreeMe();
                Initialized = false;
            }
        }

        public static void InitializeDevice(int device = -1)
        {
            var infos = Bass.BASS_GetDeviceInfos();
            // With exactly one entry in the device list, the requested device is replaced by 0,
            // whatever the caller passed.
            if (infos.Length == 1)
            {
                device = 0;
            }
          
            var OSVersion = Environment.OSVersion.Version;
            // An OS major version of 5 or lower selects DirectSound; any newer version uses the
            // default flags.
            BASSInit initFlag = OSVersion.Major <= 5 ? BASSInit.BASS_DEVICE_DSOUND : 
                BASSInit.BASS_DEVICE_DEFAULT;

            //   使用系统默认值(Initialized by the user (only once per device)): -1
            if (!Un4seen.Bass.Bass.BASS_Init(device, 44100, initFlag, IntPtr.Zero))
            {
                BASSError bassError = Bass.BASS_ErrorGetCode();
                // An already initialized device counts as success, so calling this repeatedly for
                // the same device is harmless.
                if (bassError == BASSError.BASS_ERROR_ALREADY)
                {
                    return;
                }

                // Known error codes get a specific message. Any other code gets the generic
                // message, still with the device number.
                ApplicationException ex;
                switch (bassError)
                {
                    case BASSError.BASS_ERROR_DEVICE:
                        ex = new ApplicationException($"Bass加载设备失败.设备不可用.设备编号 {device}");
                        break;
                    case BASSError.BASS_ERROR_BUSY:
                        ex = new ApplicationException($"Bass加载设备失败.设备被其它程序占用.设备编号 {device}");
                        break;
                    case BASSError.BASS_ERROR_FORMAT:
                        ex = new ApplicationException($"Bass加载设备失败.设备不支持当前音频格式.设备编号 {device}");
                        break;
                    case BASSError.BASS_ERROR_MEM:
                        ex = new ApplicationException($"Bass加载设备失败.内存不足.设备编号 {device}");
                        break;
                    case BASSError.BASS_ERROR_DRIVER:
                        ex = new ApplicationException($"Bass加载设备失败.没有可用的驱动.设备编号 {device}");
                        break;
                    default:
                        ex = new ApplicationException($"Bass加载设备失败.设备编号 {device}");
                        break;
                }
                throw ex;
            }
        }

        public static void SetDeviceByDriverId(string driverId)
        {
            SetDeviceByIndex(FindDeviceIndexByDriverId(driverId));
        }

        public static int FindDeviceIndexByDriverId(string driverId)
        {
            var list = Bass.BASS_GetDeviceInfos().ToList();
            var device = list.FirstOrDefault((BASS_DEVICEINFO v) => v.driver == driverId.ToString());
            if (device == null)
            {
                throw new ApplicationException("未找到指定的声音播放设备 " + driverId);
            }
            // A device that matches but is disabled is rejected rather than returned.
            if (!device.IsEnabled)
            {
                throw new ApplicationException("设备不可用 " + driverId);
            }
            // The position in the list is the device number that SetDeviceByIndex passes to
            // BASS_SetDevice. If several devices match, the first one wins.
            return list.IndexOf(device);
        }

        public static void SetDeviceByName(string deviceName)
        {
            SetDeviceByIndex(FindDeviceIndexByName(deviceName));
        }

        public static int FindDeviceIndexByName(string deviceName)
        {
            var list = Bass.BASS_GetDeviceInfos().ToList();
            // The name comparison is exact and case-sensitive.
            var device = list.FirstOrDefault((BASS_DEVICEINFO v) => v.name == deviceName);
            if (device == null)
            {
                throw new ApplicationException("未找到指定的声音播放设备 " + deviceName);
            }
            if (!device.IsEnabled)
            {
                throw new ApplicationException("设备不可用 " + deviceName);
            }
            return list.IndexOf(device);
        }

        public static void SetDeviceByIndex(int deviceIndex)
        {
            // Selection fails with BASS_ERROR_INIT when the device has not been initialized yet,
            // which leads to initialization followed by a second attempt.
            if (!Bass.BASS_SetDevice(deviceIndex))
            {
                BASSError bassError = Bass.BASS_ErrorGetCode();
                if (bassError == BASSError.BASS_ERROR_INIT)
                {
                    // 没有已初始化的设备
                    InitializeDevice(deviceIndex);
                    // The second attempt selects the device now that it is initialized. If
                    // initialization fails, it throws before this line is reached.
                    SetDeviceByIndex(deviceIndex);
                }
                else if (bassError == BASSError.BASS_ERROR_DEVICE)
                {
                    // An invalid index falls back to device 0 without throwing. Any other error
                    // code returns normally without changing the device.
                    Bass.BASS_SetDevice(0);
                }
            }
        }
    }
}

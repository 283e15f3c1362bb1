/*
 * Wraps a native pitch tracker loaded from PitchTrack.dll or PitchTrack64.dll, with the library
 * chosen by the process's pointer size. GetPitch initializes the native side on its first call,
 * passes each byte buffer to it, and copies the native result into a PitchInfo. A static flag
 * shared by all three public methods records initialization: Reset1 does nothing before it is set,
 * and Uninstall1 frees native memory and clears it.
 */
using System;
using System.Runtime.InteropServices;

namespace Music.PitchTrack4CS
{
    public static class TrackPitchApi
    {
        /// <summary>
        /// True in a 64-bit process (8-byte pointers); every public method uses it to pick the
        /// 64-bit or the 32-bit entry point.
        /// </summary>
        static readonly bool Is64Bit = IntPtr.Size == 8;

        #region 32位DLL
        [DllImport("PitchTrack.dll", EntryPoint = "InitTracking", CallingConvention = CallingConvention.Cdecl)]
        private static extern int InitTracking32(int minFreq, int sampleRate);

        [DllImport("PitchTrack.dll", EntryPoint = "ComputePitch", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ComputePitch32(float[] samples, int sampleCount, double[] pitchTrack);

        /// <summary>
        /// GetPitch calls this with no arguments, so the native side receives minFreq 80 and
        /// sampleRate 16000.
        /// </summary>
        [DllImport("PitchTrack.dll", EntryPoint = "InitTrackingByByte_1", CallingConvention = CallingConvention.Cdecl)]
        private extern static void Initialize32(int minFreq = 80, int sampleRate = 16000);

        [DllImport("PitchTrack.dll", EntryPoint = "ComputePitchByByte_1", CallingConvention = CallingConvention.Cdecl)]
        private extern static bool ComputePitchByByte32(byte[] samples, int sampleCount, double[] pitchTrack);

        [DllImport("PitchTrack.dll", EntryPoint = "FreeMemery_1", CallingConvention = CallingConvention.Cdecl)]
        private extern static void Free32();
        #endregion
        #region 64位DLL
        [DllImport("PitchTrack64.dll", EntryPoint = "InitTracking", CallingConvention = CallingConvention.Cdecl)]
        private static extern int InitTracking64(int minFreq, int sampleRate);

        [DllImport("PitchTrack64.dll", EntryPoint = "ComputePitch", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ComputePitch64(float[] samples, int sampleCount, double[] pitchTrack);

        [DllImport("PitchTrack64.dll", EntryPoint = "InitTrackingByByte_1", CallingConvention = CallingConvention.Cdecl)]
        private extern static void Initialize64(int minFreq = 80, int sampleRate = 16000);

        [DllImport("PitchTrack64.dll", EntryPoint = "ComputePitchByByte_1", CallingConvention = CallingConvention.Cdecl)]
        private extern static bool ComputePitchByByte64(byte[] samples, int sampleCount, double[] pitchTrack);

        [DllImport("PitchTrack64.dll", EntryPoint = "FreeMemery_1", CallingConvention = CallingConvention.Cdecl)]
        private extern static void Free64();

        #endregion

        /// <summary>
        /// Set after the first initialization in GetPitch and cleared by Uninstall1; Reset1 and
        /// Uninstall1 call native code only while it is true.
        /// </summary>
        static bool _oldApiInitialized = false;

        public static PitchInfo GetPitch(byte[] samples)
        {
            if (_oldApiInitialized == false)
            {
                if (Is64Bit) // 64位
                {
                    Initialize64();

                    // Right after initialization, 2048 zero bytes are passed to the tracker once
                    // and its output is discarded, before the caller's buffer is processed.
                    byte[] samples64 = new byte[2048];
                    ComputePitchByByte64(samples64, 2048, new double[3]);
                }
                else // 32位
                {
                    Initialize32();

                    byte[] samples32 = new byte[2048];
                    ComputePitchByByte32(samples32, 2048, new double[3]);
                }
                _oldApiInitialized = true;
            }

            PitchInfo info = new PitchInfo();

            // The native call fills this three-element array, but only element 1 is read, as the
            // pitch value. A null samples array throws at samples.Length.
            double[] pitchTrack = new double[3];
            // The bool returned by the native call becomes HasPitch.
            info.HasPitch = Is64Bit ? ComputePitchByByte64(samples, samples.Length, pitchTrack) : ComputePitchByByte32(samples, samples.Length, pitchTrack);
            info.PitchValue = pitchTrack[1];

            return info;
        }

        public static void Reset1()
        {
            if (_oldApiInitialized)
            {
                // Passes 50000 zero bytes to the tracker and discards the output.
                double[] pitchTrack = new double[3];
                if (Is64Bit) // 64位
                {
                    byte[] samples64 = new byte[50000];
                    ComputePitchByByte64(samples64, 50000, pitchTrack);
                }
                else // 32位
                {
                    byte[] samples32 = new byte[50000];
                    ComputePitchByByte32(samples32, 50000, pitchTrack);
                }
            }
        }

        public static void Uninstall1()
        {
            if (_oldApiInitialized == false) return;

            if (Is64Bit) // 64位
                Free64();
            else // 32位
                Free32();
            // Clearing the flag makes the next GetPitch call initialize the native side again.
            _oldApiInitialized = false;
        }
    }
}

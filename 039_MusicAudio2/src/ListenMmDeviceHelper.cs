using System;
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;

namespace Music.Audio2
{
    /// <summary>
    /// Follows the Windows default audio endpoint of one direction (NAudio MMDeviceEnumerator
    /// notifications): DeviceError is true while there is no active default device, e.g. no
    /// microphone plugged in.
    /// </summary>
    public class ListenMmDeviceHelper : IMMNotificationClient
    {
        private static readonly Lazy<ListenMmDeviceHelper> LazyListenCaptureDevice =
            new Lazy<ListenMmDeviceHelper>(() => new ListenMmDeviceHelper(DataFlow.Capture));

        private readonly DataFlow _dataFlow;
        private readonly MMDeviceEnumerator _enumerator;

        /// <summary>
        /// 录音设备(麦克风)
        /// </summary>
        public static ListenMmDeviceHelper ListenCaptureDevice => LazyListenCaptureDevice.Value;

        public ListenMmDeviceHelper(DataFlow dataFlow)
        {
            _dataFlow = dataFlow;
            try
            {
                _enumerator = new MMDeviceEnumerator();
                _enumerator.RegisterEndpointNotificationCallback(this);
            }
            catch (Exception)
            {
                // No Windows audio service: no device can be found.
                _enumerator = null;
            }

            CheckDevice();
        }

        /// <summary>
        /// 设备是否不可用
        /// </summary>
        public bool DeviceError { get; private set; }

        private void CheckDevice()
        {
            try
            {
                using (var device = _enumerator?.GetDefaultAudioEndpoint(_dataFlow, Role.Console))
                {
                    DeviceError = device == null || device.State != DeviceState.Active;
                }
            }
            catch (Exception)
            {
                // GetDefaultAudioEndpoint throws when the direction has no device.
                DeviceError = true;
            }
        }

        public void OnDeviceStateChanged(string deviceId, DeviceState newState) => CheckDevice();

        public void OnDeviceAdded(string pwstrDeviceId) => CheckDevice();

        public void OnDeviceRemoved(string deviceId) => CheckDevice();

        public void OnDefaultDeviceChanged(DataFlow flow, Role role, string defaultDeviceId) => CheckDevice();

        public void OnPropertyValueChanged(string pwstrDeviceId, PropertyKey key)
        {
        }
    }
}

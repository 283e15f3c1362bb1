/*
 * Records the default Windows capture device through WasapiCapture and turns every delivered
 * buffer into mono float samples at the requested rate, writing them as 16-bit PCM when
 * SaveRecordFile was set at start. StartRecord builds a chain of buffered provider, sample
 * provider, optional stereo-to-mono step and resampler, and Capture_DataAvailable pushes each
 * device buffer in and drains the chain. StopRecord only asks the device to stop.
 * Capture_RecordingStopped then unhooks and disposes the device and writer and clears IsRecording.
 * Start, data and stop all take _sync, so a capture callback cannot run while the chain is being
 * built or torn down.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace Music.Audio2.Controls.Record
{
    /// <summary>
    /// 录音: records the default Windows capture device (NAudio WasapiCapture, shared mode) as
    /// 16-bit mono at the sample rate asked for, into a WAV file when SaveRecordFile is set.
    /// </summary>
    public class RecordWasapiCore : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Guards the chain fields below against the capture thread that raises DataAvailable and
        /// RecordingStopped.
        /// </summary>
        private readonly object _sync = new object();
        private WasapiCapture _capture;
        private BufferedWaveProvider _captured;
        private ISampleProvider _converted;
        private WaveFileWriter _writer;
        /// <summary>
        /// Scratch buffer reused across callbacks. It only ever grows.
        /// </summary>
        private float[] _samples = new float[0];

        /// <summary>
        /// 是否保存录音文件
        /// </summary>
        public bool SaveRecordFile { get; set; }

        private bool _isRecording;

        /// <summary>
        /// 是否正在录音
        /// </summary>
        public bool IsRecording
        {
            get => _isRecording;
            private set
            {
                if (_isRecording == value) return;
                _isRecording = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 开始录音
        /// </summary>
        /// <param name="file">录音文件; empty: a new file in the temp folder</param>
        /// <param name="sampleRate">采样率</param>
        public void StartRecord(string file, int sampleRate)
        {
            lock (_sync)
            {
                if (IsRecording) throw new InvalidOperationException("正在录音.");
                // The generated temp path is only written to when SaveRecordFile is true.
                if (string.IsNullOrWhiteSpace(file)) file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav");

                var capture = new WasapiCapture();
                try
                {
                    // With ReadFully false, Read returns 0 once the buffer is drained, which ends
                    // the loop in Capture_DataAvailable. With DiscardOnBufferOverflow, excess
                    // input is dropped instead of throwing.
                    _captured = new BufferedWaveProvider(capture.WaveFormat) { ReadFully = false, DiscardOnBufferOverflow = true };
                    var samples = _captured.ToSampleProvider();
                    // Stereo device formats are folded to mono before resampling.
                    if (samples.WaveFormat.Channels == 2) samples = new StereoToMonoSampleProvider(samples);
                    _converted = new WdlResamplingSampleProvider(samples, sampleRate);
                    // WriteSamples converts the resampled floats into this 16-bit mono format.
                    _writer = SaveRecordFile ? new WaveFileWriter(file, new WaveFormat(sampleRate, 16, 1)) : null;
                    capture.DataAvailable += Capture_DataAvailable;
                    capture.RecordingStopped += Capture_RecordingStopped;
                    capture.StartRecording();
                }
                catch
                {
                    // A failed start disposes the device and any writer already created, so no WAV
                    // file stays open.
                    capture.Dispose();
                    _writer?.Dispose();
                    _writer = null;
                    throw;
                }

                // These are set only after StartRecording succeeded. A failed start leaves
                // IsRecording false.
                _capture = capture;
                IsRecording = true;
            }
        }

        /// <summary>
        /// 停止录音; nothing happens when not recording.
        /// </summary>
        public void StopRecord()
        {
            lock (_sync)
            {
                // Stopping finishes asynchronously. The device, writer and IsRecording are cleaned
                // up later in Capture_RecordingStopped.
                _capture?.StopRecording();
            }
        }

        private void Capture_DataAvailable(object sender, WaveInEventArgs e)
        {
            lock (_sync)
            {
                // A buffer arriving after the stop handler has cleared _captured is dropped.
                if (_captured == null) return;
                _captured.AddSamples(e.Buffer, 0, e.BytesRecorded);
                // This sizes the scratch buffer by input frames plus a margin. For example, 3840
                // bytes of 48 kHz stereo float (BlockAlign 8) gives 480 + 1024 = 1504 floats. The
                // read loop below drains whatever remains anyway.
                var count = e.BytesRecorded / _captured.WaveFormat.BlockAlign + 1024;
                if (_samples.Length < count) _samples = new float[count];
                int read;
                while ((read = _converted.Read(_samples, 0, _samples.Length)) > 0)
                {
                    _writer?.WriteSamples(_samples, 0, read);
                }
            }
        }

        private void Capture_RecordingStopped(object sender, StoppedEventArgs e)
        {
            lock (_sync)
            {
                var capture = (WasapiCapture)sender;
                capture.DataAvailable -= Capture_DataAvailable;
                capture.RecordingStopped -= Capture_RecordingStopped;
                capture.Dispose();
                // A stop event from an older capture does not clear the field if it points to a
                // different capture.
                if (ReferenceEquals(capture, _capture)) _capture = null;
                _writer?.Dispose();
                _writer = null;
                // Nulling _captured makes any late DataAvailable return early.
                _captured = null;
                IsRecording = false;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// This only requests the stop. Disposal of the device and writer follows in
        /// Capture_RecordingStopped.
        /// </summary>
        public void Dispose()
        {
            StopRecord();
        }
    }
}

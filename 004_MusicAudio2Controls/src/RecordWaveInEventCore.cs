/*
 * Records the default WinMM input device through WaveInEvent as 16-bit mono PCM at the requested
 * rate and optionally writes the raw bytes to a WAV file. It also cuts the stream into 10 ms
 * blocks and queues them on RecordedByteDataQueue for a consumer on another thread. StartRecord
 * opens the device and raises RecordingStarted. StopRecord only asks it to stop.
 * WaveIn_RecordingStopped then disposes the device and writer, sets RecordState to Recorded and
 * raises RecordingStopped with a flag that is true when the device reported no exception. Device
 * callbacks and start/stop share _sync, and both events are raised after it is released.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using Music.AudioBase.Enum;
using NAudio.Wave;

namespace Music.Audio2.Controls
{
    /// <summary>
    /// 录音: records the default WinMM input device (NAudio WaveInEvent) as 16-bit mono PCM, into
    /// a WAV file when SaveRecordFile is set, and queues the recorded data in 10 ms blocks for
    /// pitch tracking.
    /// </summary>
    public class RecordWaveInEventCore : IDisposable
    {
        private readonly object _sync = new object();
        private WaveInEvent _waveIn;
        private WaveFileWriter _writer;
        private string _recordFile;
        /// <summary>
        /// _block and _blockFilled carry a partly filled block from one device callback to the
        /// next.
        /// </summary>
        private byte[] _block = new byte[0];
        private int _blockFilled;

        /// <summary>
        /// 是否保存录音文件
        /// </summary>
        public bool SaveRecordFile { get; set; }

        public RecordState RecordState { get; private set; } = RecordState.None;

        /// <summary>
        /// 录音数据(16位单声道PCM), one block per 10 ms
        /// </summary>
        public ConcurrentQueue<byte[]> RecordedByteDataQueue { get; } = new ConcurrentQueue<byte[]>();

        public event EventHandler<RecordingEventArgs> RecordingStarted;
        public event EventHandler<RecordingEventArgs> RecordingStopped;

        /// <summary>
        /// 清除录音数据
        /// </summary>
        public void Clear()
        {
            // Only queued blocks are removed. A partial block still being filled is kept.
            RecordedByteDataQueue.Clear();
        }

        /// <summary>
        /// 开始录音
        /// </summary>
        public void StartRecord(string wavFile, int sampleRate = 16000)
        {
            lock (_sync)
            {
                if (RecordState == RecordState.Recording) throw new InvalidOperationException("正在录音.");
                // With 50 ms buffers, each callback carries about five 10 ms blocks.
                var waveIn = new WaveInEvent { WaveFormat = new WaveFormat(sampleRate, 16, 1), BufferMilliseconds = 50 };
                try
                {
                    // The writer uses the device format, so the callback writes incoming bytes
                    // unchanged.
                    _writer = SaveRecordFile ? new WaveFileWriter(wavFile, waveIn.WaveFormat) : null;
                    // One block is 10 ms of 16-bit samples. At 16000 Hz that is 16000 / 100 × 2 =
                    // 320 bytes. At 22050 Hz, integer division gives 220 × 2 = 440 bytes.
                    _block = new byte[sampleRate / 100 * 2];
                    // Resetting the fill count keeps leftovers from an earlier recording out of
                    // the first block.
                    _blockFilled = 0;
                    waveIn.DataAvailable += WaveIn_DataAvailable;
                    waveIn.RecordingStopped += WaveIn_RecordingStopped;
                    waveIn.StartRecording();
                }
                catch
                {
                    // Undoes a failed start so no device or WAV file is left open.
                    waveIn.Dispose();
                    _writer?.Dispose();
                    _writer = null;
                    throw;
                }

                _waveIn = waveIn;
                // The file name is kept for the RecordingEventArgs raised when the device stops.
                _recordFile = wavFile;
                RecordState = RecordState.Recording;
            }

            RecordingStarted?.Invoke(this, new RecordingEventArgs(wavFile));
        }

        /// <summary>
        /// 停止录音; RecordingStopped follows once the device has stopped.
        /// </summary>
        public void StopRecord()
        {
            lock (_sync)
            {
                _waveIn?.StopRecording();
            }
        }

        private void WaveIn_DataAvailable(object sender, WaveInEventArgs e)
        {
            lock (_sync)
            {
                _writer?.Write(e.Buffer, 0, e.BytesRecorded);
                // The loop copies as much as fits into the current block, enqueues it when full
                // and carries on. For example, 1600 bytes at 16 kHz fill exactly five 320-byte
                // blocks. Any remainder waits in _block for the next callback.
                for (int i = 0; i < e.BytesRecorded;)
                {
                    int count = Math.Min(_block.Length - _blockFilled, e.BytesRecorded - i);
                    Buffer.BlockCopy(e.Buffer, i, _block, _blockFilled, count);
                    _blockFilled += count;
                    i += count;
                    if (_blockFilled == _block.Length)
                    {
                        // A copy is enqueued because _block is reused for the next block.
                        RecordedByteDataQueue.Enqueue((byte[])_block.Clone());
                        _blockFilled = 0;
                    }
                }
            }
        }

        private void WaveIn_RecordingStopped(object sender, StoppedEventArgs e)
        {
            string file;
            lock (_sync)
            {
                var waveIn = (WaveInEvent)sender;
                waveIn.DataAvailable -= WaveIn_DataAvailable;
                waveIn.RecordingStopped -= WaveIn_RecordingStopped;
                waveIn.Dispose();
                // A stop event from an older device does not clear the field if it points to a
                // different device.
                if (ReferenceEquals(waveIn, _waveIn)) _waveIn = null;
                _writer?.Dispose();
                _writer = null;
                file = _recordFile;
                // The state becomes Recorded even after a device error. The success flag in the
                // event args tells the cases apart.
                RecordState = RecordState.Recorded;
            }

            RecordingStopped?.Invoke(this, new RecordingEventArgs(file, e.Exception == null));
        }

        public void Dispose()
        {
            StopRecord();
        }
    }
}

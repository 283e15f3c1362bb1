using System;
using NAudio.Wave;

namespace Music.Audio2
{
    /// <summary>
    /// WAV 文件播放器: plays AudioFile once on the default output device (NAudio WaveOutEvent).
    /// </summary>
    public class WaveEventPlayer : IDisposable
    {
        private readonly object _sync = new object();
        private WaveOutEvent _output;
        private WaveFileReader _reader;

        /// <summary>
        /// 播放的 WAV 文件路径; taken at the next Play
        /// </summary>
        public string AudioFile { get; set; }

        /// <summary>
        /// Plays AudioFile from its start; a sound still playing is stopped first.
        /// </summary>
        public void Play()
        {
            lock (_sync)
            {
                Stop();
                _reader = new WaveFileReader(AudioFile);
                _output = new WaveOutEvent();
                _output.PlaybackStopped += Output_PlaybackStopped;
                try
                {
                    _output.Init(_reader);
                    _output.Play();
                }
                catch
                {
                    Stop();
                    throw;
                }
            }
        }

        /// <summary>
        /// Stops playing; nothing happens when nothing plays.
        /// </summary>
        public void Stop()
        {
            lock (_sync)
            {
                if (_output != null)
                {
                    _output.PlaybackStopped -= Output_PlaybackStopped;
                    _output.Stop();
                    _output.Dispose();
                    _output = null;
                }

                _reader?.Dispose();
                _reader = null;
            }
        }

        private void Output_PlaybackStopped(object sender, StoppedEventArgs e)
        {
            lock (_sync)
            {
                if (ReferenceEquals(sender, _output)) Stop();
            }
        }

        public void Dispose()
        {
            Stop();
        }
    }
}

using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace Music.MetronomeModule.Metronome
{
    /// <summary>
    /// 节拍器: counts Numerator beats of a 1/Denominator note per bar at Tempo quarter notes per
    /// minute, for BeatTimes bars (int.MaxValue: until stopped). Each beat raises HitBeatEvent and,
    /// unless IsMute, clicks on the DirectSound device DeviceGuid (the first beat of a bar higher).
    /// </summary>
    public class MusicBeat : IDisposable
    {
        private const int SampleRate = 44100;
        private readonly object _sync = new object();
        private readonly Stopwatch _clock = new Stopwatch();
        private CancellationTokenSource _cancellation;
        private DirectSoundOut _output;
        private Guid _outputDevice;
        private MixingSampleProvider _mixer;

        /// <summary>
        /// 每小节拍数
        /// </summary>
        public int Numerator { get; set; } = 4;

        /// <summary>
        /// 以几分音符为一拍
        /// </summary>
        public int Denominator { get; set; } = 4;

        /// <summary>
        /// 速度(每分钟四分音符数)
        /// </summary>
        public int Tempo { get; set; } = 120;

        /// <summary>
        /// 小节数; int.MaxValue 为不停止
        /// </summary>
        public int BeatTimes { get; set; } = int.MaxValue;

        /// <summary>
        /// 播放设备(DirectSound); Guid.Empty 为默认设备
        /// </summary>
        public Guid DeviceGuid { get; set; }

        /// <summary>
        /// 静音: beats are still counted and raised
        /// </summary>
        public bool IsMute { get; set; }

        public event EventHandler<HitBeatEventArgs> HitBeatEvent;

        /// <summary>
        /// Beats from the start; ends one beat after the last beat of the last bar, or at Stop
        /// (without an error).
        /// </summary>
        public Task PlayAsync()
        {
            var cancellation = new CancellationTokenSource();
            lock (_sync)
            {
                _cancellation?.Cancel();
                _cancellation = cancellation;
                _clock.Reset();
                _clock.Start();
            }

            return Task.Factory.StartNew(() => Run(cancellation.Token), cancellation.Token,
                TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        public void Play()
        {
            _ = PlayAsync();
        }

        public void Pause()
        {
            _clock.Stop();
        }

        public void Resume()
        {
            lock (_sync)
            {
                if (_cancellation != null && !_cancellation.IsCancellationRequested) _clock.Start();
            }
        }

        public void Stop()
        {
            lock (_sync)
            {
                _cancellation?.Cancel();
                _cancellation = null;
                _clock.Stop();
            }
        }

        private void Run(CancellationToken token)
        {
            double next = 0;
            for (int bar = 1; bar <= BeatTimes; bar++)
            {
                for (int beat = 1; beat <= Numerator; beat++)
                {
                    if (!WaitUntil(next, token)) return;
                    if (!IsMute) Click(beat == 1);
                    HitBeatEvent?.Invoke(this, new HitBeatEventArgs(bar, beat));
                    next += 60000.0 / Tempo * 4 / Denominator;
                }
            }

            WaitUntil(next, token);
            lock (_sync)
            {
                if (_cancellation?.Token == token) _clock.Stop();
            }
        }

        /// <summary>
        /// Waits until the clock (which stands still while paused) reaches the time; false once stopped.
        /// </summary>
        private bool WaitUntil(double milliseconds, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                var remaining = milliseconds - _clock.Elapsed.TotalMilliseconds;
                if (remaining <= 0) return true;
                Thread.Sleep((int)Math.Max(1, Math.Min(remaining, 10)));
            }

            return false;
        }

        private void Click(bool isFirstBeat)
        {
            lock (_sync)
            {
                if (_output == null || _outputDevice != DeviceGuid)
                {
                    _output?.Dispose();
                    _outputDevice = DeviceGuid;
                    _mixer = new MixingSampleProvider(WaveFormat.CreateIeeeFloatWaveFormat(SampleRate, 1)) { ReadFully = true };
                    _output = new DirectSoundOut(DeviceGuid == Guid.Empty ? DirectSoundOut.DSDEVID_DefaultPlayback : DeviceGuid);
                    _output.Init(_mixer);
                    _output.Play();
                }

                var tone = new SignalGenerator(SampleRate, 1)
                {
                    Type = SignalGeneratorType.Sin,
                    Frequency = isFirstBeat ? 1760 : 880,
                    Gain = 0.5
                };
                _mixer.AddMixerInput(tone.Take(TimeSpan.FromMilliseconds(40)));
            }
        }

        public void Dispose()
        {
            Stop();
            lock (_sync)
            {
                _output?.Dispose();
                _output = null;
            }
        }
    }
}

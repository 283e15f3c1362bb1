namespace Music.Audio2.SoundPlay
{
    using System;
    using MeltySynth;
    using NAudio.Wave;

    /// <summary>
    /// Plays a MidiSequence through a MeltySynth synthesizer as 44.1 kHz stereo samples: tempo
    /// ratio, master volume, per-track volume (note-on velocity scaled, 0 = track muted) and a loop
    /// window. Read returns fewer samples than asked once the end is reached without a loop.
    /// </summary>
    internal class MidiSequenceProvider : ISampleProvider
    {
        public const int SampleRate = 44100;
        private readonly object _sync = new object();
        private readonly float[] _left = new float[64];
        private readonly float[] _right = new float[64];
        private Synthesizer _synthesizer;
        private int _nextEvent;
        private double _positionMs;

        public MidiSequenceProvider(MidiSequence sequence)
        {
            Sequence = sequence;
        }

        public MidiSequence Sequence { get; }

        public WaveFormat WaveFormat { get; } = WaveFormat.CreateIeeeFloatWaveFormat(SampleRate, 2);

        /// <summary>
        /// 速度比例: 2 plays twice as fast as the file's own tempo
        /// </summary>
        public double Speed { get; set; } = 1;

        public float Volume { get; set; } = 1;

        /// <summary>
        /// Volume (0-1) per track index; tracks past the end play at full volume.
        /// </summary>
        public float[] TrackGains { get; set; } = new float[0];

        /// <summary>
        /// Loop window in milliseconds of the file; no loop while LoopEndMs is not after LoopStartMs.
        /// </summary>
        public double LoopStartMs { get; set; }
        public double LoopEndMs { get; set; } = -1;

        public bool IsLooping => LoopEndMs > LoopStartMs;

        /// <summary>
        /// Position in milliseconds of the file (at the file's own tempo).
        /// </summary>
        public double PositionMs
        {
            get { lock (_sync) return _positionMs; }
        }

        public void Attach(Synthesizer synthesizer)
        {
            lock (_sync)
            {
                _synthesizer = synthesizer;
                _synthesizer.Reset();
                Seek(_positionMs);
            }
        }

        /// <summary>
        /// Moves to a position; the controller and program messages before it are sent again so the
        /// sound there is what plain playback would give.
        /// </summary>
        public void Seek(double milliseconds)
        {
            lock (_sync)
            {
                _synthesizer?.NoteOffAll(true);
                _positionMs = Math.Max(0, Math.Min(milliseconds, Sequence.LengthInMilliseconds));
                var events = Sequence.Events;
                for (_nextEvent = 0; _nextEvent < events.Count && events[_nextEvent].Milliseconds < _positionMs; _nextEvent++)
                {
                    if (!events[_nextEvent].IsNote) Send(events[_nextEvent]);
                }
            }
        }

        public int Read(float[] buffer, int offset, int count)
        {
            lock (_sync)
            {
                int frames = count / 2, done = 0;
                var events = Sequence.Events;
                while (done < frames)
                {
                    double endMs = IsLooping ? Math.Min(LoopEndMs, Sequence.LengthInMilliseconds) : Sequence.LengthInMilliseconds;
                    if (_positionMs >= endMs)
                    {
                        if (!IsLooping || LoopStartMs >= endMs) break;
                        Seek(LoopStartMs);
                        continue;
                    }

                    while (_nextEvent < events.Count && events[_nextEvent].Milliseconds <= _positionMs)
                    {
                        Send(events[_nextEvent++]);
                    }

                    int toEnd = (int)Math.Ceiling((endMs - _positionMs) / Speed * SampleRate / 1000);
                    int block = Math.Max(1, Math.Min(Math.Min(_left.Length, frames - done), toEnd));
                    _synthesizer.Render(_left.AsSpan(0, block), _right.AsSpan(0, block));
                    for (int i = 0; i < block; i++)
                    {
                        buffer[offset + 2 * (done + i)] = _left[i] * Volume;
                        buffer[offset + 2 * (done + i) + 1] = _right[i] * Volume;
                    }

                    done += block;
                    _positionMs += block * 1000.0 / SampleRate * Speed;
                }

                return done * 2;
            }
        }

        private void Send(SequenceEvent e)
        {
            if (_synthesizer == null) return;
            if (e.Command == 0x90 && e.Data2 > 0)
            {
                var gains = TrackGains;
                float gain = e.Track < gains.Length ? gains[e.Track] : 1f;
                if (gain <= 0) return;
                _synthesizer.NoteOn(e.Channel, e.Data1, Math.Max(1, Math.Min(127, (int)Math.Round(e.Data2 * gain))));
            }
            else if (e.IsNote)
            {
                _synthesizer.NoteOff(e.Channel, e.Data1);
            }
            else
            {
                _synthesizer.ProcessMidiMessage(e.Channel, e.Command, e.Data1, e.Data2);
            }
        }
    }
}

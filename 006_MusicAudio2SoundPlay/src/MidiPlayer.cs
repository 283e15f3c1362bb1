/*
 * Adds live piano-key tones on top of the file player. The first PlayToneWithSoundFont or
 * PlayTonesWithSoundFont call creates a second MeltySynth synthesizer and a WaveOutEvent that
 * keeps rendering it through ToneSampleProvider until Dispose. _toneChannels records the channel
 * each held note was started on, so release and re-press send NoteOff to that channel. _toneLock
 * guards the tone synthesizer both for note commands and for rendering on the output's thread.
 */
namespace Music.Audio2.SoundPlay
{
    using System;
    using System.Collections.Generic;
    using NAudio.Wave;

    /// <summary>
    /// MIDI 播放器, and single tones through the SoundFont for the piano keys: a second
    /// synthesizer that stays open on the default output device once the first tone is played.
    /// </summary>
    public class MidiPlayer : InnerMidiPlayer
    {
        private readonly object _toneLock = new object();
        private MeltySynth.Synthesizer _toneSynthesizer;
        private IWavePlayer _toneOutput;
        /// <summary>
        /// Maps each held note to its channel. A note has at most one entry.
        /// </summary>
        private readonly Dictionary<byte, byte> _toneChannels = new Dictionary<byte, byte>();

        /// <summary>
        /// 用音色库演奏一个音(按下琴键)
        /// </summary>
        public void PlayToneWithSoundFont(byte note, byte velocity, byte channel)
        {
            PlayTonesWithSoundFont(new List<byte> { note }, velocity, channel);
        }

        /// <summary>
        /// 用音色库同时演奏多个音
        /// </summary>
        public void PlayTonesWithSoundFont(List<byte> notes, byte velocity, byte channel)
        {
            // Called before taking the lock. GetToneSynthesizer locks by itself, and the first
            // call opens the output.
            var synthesizer = GetToneSynthesizer();
            lock (_toneLock)
            {
                foreach (var note in notes)
                {
                    // A key pressed again restarts its tone.
                    if (_toneChannels.TryGetValue(note, out var oldChannel)) synthesizer.NoteOff(oldChannel, note);
                    synthesizer.NoteOn(channel, note, velocity);
                    // A note pressed again on another channel now belongs to that channel.
                    _toneChannels[note] = channel;
                }
            }
        }

        /// <summary>
        /// 释放一个音(松开琴键)
        /// </summary>
        public void ReleaseToneWithSoundFont(byte note)
        {
            lock (_toneLock)
            {
                // Releasing a note that is not held, or doing so before any tone was played, does
                // nothing.
                if (_toneSynthesizer == null || !_toneChannels.Remove(note, out var channel)) return;
                _toneSynthesizer.NoteOff(channel, note);
            }
        }

        /// <summary>
        /// Stops the file and silences the tones still held.
        /// </summary>
        public override void Stop()
        {
            base.Stop();
            lock (_toneLock)
            {
                // The tone output stays open. Only the sounding tones are released and the
                // held-note map emptied.
                _toneSynthesizer?.NoteOffAll(false);
                _toneChannels.Clear();
            }
        }

        private MeltySynth.Synthesizer GetToneSynthesizer()
        {
            lock (_toneLock)
            {
                if (_toneSynthesizer != null) return _toneSynthesizer;
                var synthesizer = new MeltySynth.Synthesizer(GetSoundFont(), MidiSequenceProvider.SampleRate);
                // The 100 ms latency sets roughly how late a key's tone is heard.
                var output = new WaveOutEvent { DesiredLatency = 100 };
                try
                {
                    // The provider renders under the same lock used for note commands, so
                    // rendering and NoteOn/NoteOff do not interleave.
                    output.Init(new ToneSampleProvider(synthesizer, _toneLock));
                    output.Play();
                }
                catch
                {
                    output.Dispose();
                    throw;
                }

                // The fields are set only after the output started. A failed start leaves both
                // null, and the next tone call tries again.
                _toneOutput = output;
                return _toneSynthesizer = synthesizer;
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            lock (_toneLock)
            {
                _toneOutput?.Dispose();
                _toneOutput = null;
                // After Dispose, a later tone call creates a new synthesizer and output.
                _toneSynthesizer = null;
            }
        }

        /// <summary>
        /// Endless output of the tone synthesizer.
        /// </summary>
        private class ToneSampleProvider : ISampleProvider
        {
            private readonly MeltySynth.Synthesizer _synthesizer;
            private readonly object _lock;
            /// <summary>
            /// Scratch buffers for one render. They only ever grow.
            /// </summary>
            private float[] _left = new float[0], _right = new float[0];

            public ToneSampleProvider(MeltySynth.Synthesizer synthesizer, object syncLock)
            {
                _synthesizer = synthesizer;
                _lock = syncLock;
            }

            public WaveFormat WaveFormat { get; } = WaveFormat.CreateIeeeFloatWaveFormat(MidiSequenceProvider.SampleRate, 2);

            public int Read(float[] buffer, int offset, int count)
            {
                // The count is interleaved stereo. For example, 8820 floats are 4410 frames. An
                // odd count leaves its last slot unfilled and unreported.
                int frames = count / 2;
                if (_left.Length < frames)
                {
                    _left = new float[frames];
                    _right = new float[frames];
                }

                lock (_lock)
                {
                    _synthesizer.Render(_left.AsSpan(0, frames), _right.AsSpan(0, frames));
                }

                for (int i = 0; i < frames; i++)
                {
                    buffer[offset + 2 * i] = _left[i];
                    buffer[offset + 2 * i + 1] = _right[i];
                }

                // The full frame count is always returned, so the output keeps playing, silent
                // when no tone is held.
                return frames * 2;
            }
        }
    }
}

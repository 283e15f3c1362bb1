using System;
using Music.Audio2.SoundPlay;

namespace Music.ImageScore.Commands
{
    /// <summary>
    /// The sound of the image score: live notes on the SoundFont synthesizer of a MidiPlayer.
    /// </summary>
    public class MidiComponent : IDisposable
    {
        public MidiComponent() : this(new MidiPlayer())
        {
        }

        public MidiComponent(MidiPlayer midiPlayer)
        {
            MidiPlayer = midiPlayer;
        }

        public MidiPlayer MidiPlayer { get; }

        public void NoteOn(int noteNumber, byte velocity = 100, byte channel = 0)
        {
            MidiPlayer.PlayToneWithSoundFont((byte)noteNumber, velocity, channel);
        }

        public void NoteOff(int noteNumber)
        {
            MidiPlayer.ReleaseToneWithSoundFont((byte)noteNumber);
        }

        public void Dispose()
        {
            MidiPlayer.Dispose();
        }
    }
}

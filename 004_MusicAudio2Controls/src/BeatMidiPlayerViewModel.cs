/*
 * Specialises the beat player for MIDI: it owns one MidiPlayer, installs it as the audio player at
 * construction, routes the file name to it, and disposes it after the base.
 */
using System;
using Music.Audio2.SoundPlay;

namespace Music.Audio2.Controls
{
    public class BeatMidiPlayerViewModel : BeatAudioPlayerViewModel
    {
        public MidiPlayer MidiPlayer { get; } = new MidiPlayer();

        public BeatMidiPlayerViewModel()
        {
            AudioPlayer = MidiPlayer;
        }

        public string MidiFileName
        {
            get => MidiPlayer.AudioFile;
            set
            {
                // Ordinal comparison skips both the assignment and the change notification when
                // the same name is set again.
                if (string.Equals(MidiFileName, value, StringComparison.Ordinal)) return;
                MidiPlayer.AudioFile = value;
                OnPropertyChanged(nameof(MidiFileName));
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            MidiPlayer.Dispose();
        }
    }
}

/*
 * A record-while-playing view model whose player is a MIDI beat player, created once and passed to
 * the base setter.
 */
namespace Music.Audio2.Controls;

using Record;
using Midi.Extensions;

using WpfFrame;

public class BeatMidiPlayerAndRecordViewModel : BeatAudioPlayerAndRecordViewModel
{
    public BeatMidiPlayerViewModel BeatMidiPlayerViewModel { get; } = new();

    public BeatMidiPlayerAndRecordViewModel()
    {
        BeatAudioPlayerViewModel = BeatMidiPlayerViewModel;
    }
}

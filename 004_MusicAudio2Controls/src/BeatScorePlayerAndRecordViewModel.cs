/*
 * A record-while-playing view model that plays through a new BeatScorePlayerViewModel assigned in
 * its constructor.
 */
namespace Music.Audio2.Controls;

using WpfFrame;

public class BeatScorePlayerAndRecordViewModel : BeatAudioPlayerAndRecordViewModel
{
    public BeatScorePlayerAndRecordViewModel()
    {
        BeatAudioPlayerViewModel = new BeatScorePlayerViewModel();
    }
}

/*
 * Reads back with NAudio the MIDI files that MusicXmlToAudio.ToMidi writes from the shared score.
 * It compares each track's notes by start tick, key and length, together with the tempo and the
 * end-of-track tick. This is done for the whole score and for a single bar that contains a tied
 * note.
 */
using System.IO;
using System.Linq;
using Music.Audio2.Midi;
using NAudio.Midi;
using Xunit;

namespace Tests.Audio
{
    public class MusicXmlToAudioTests
    {
        /// <summary>
        /// A NoteOn with velocity 0 is a note-off in MIDI, so only positive velocities count as
        /// notes; NoteLength is the distance in ticks to the paired off event.
        /// </summary>
        private static (long Time, int Key, int Length)[] Notes(MidiFile midi, int track) =>
            midi.Events[track].OfType<NoteOnEvent>().Where(e => e.Velocity > 0)
                .Select(e => (e.AbsoluteTime, e.NoteNumber, e.NoteLength)).ToArray();

        /// <summary>
        /// Single throws unless the track holds exactly one end-of-track event.
        /// </summary>
        private static long End(MidiFile midi, int track) =>
            midi.Events[track].Single(e => MidiEvent.IsEndTrack(e)).AbsoluteTime;

        [Fact]
        public void ToMidi_WritesEveryTrackWithItsNotesTempoAndLength()
        {
            var file = MusicXmlToAudio.ToMidi(AudioTestFiles.CreateScore());
            try
            {
                var midi = new MidiFile(file, false);

                Assert.Equal(2, midi.Tracks);
                Assert.Equal(960, midi.DeltaTicksPerQuarterNote);
                // 500000 µs per quarter is 120 beats per minute; keys follow MIDI numbering, where
                // C4 is 60 and each step up the C major scale adds 2 or 1.
                Assert.Equal(500000, midi.Events[0].OfType<TempoEvent>().Single().MicrosecondsPerQuarterNote);
                Assert.Equal(new[] { 60, 62, 64, 65, 67, 69, 71, 72 }, Notes(midi, 0).Select(n => n.Key));
                Assert.Equal(Enumerable.Range(0, 8).Select(i => (long)i * 960), Notes(midi, 0).Select(n => n.Time));
                Assert.All(Notes(midi, 0), n => Assert.Equal(960, n.Length));
                // Whole notes last 3840 ticks, four quarters of 960, so G2 (43) starts where C3
                // (48) ends, and the track ends at 7680 after two bars.
                Assert.Equal(new[] { (0L, 48, 3840), (3840L, 43, 3840) }, Notes(midi, 1));
                Assert.Equal(7680, End(midi, 0));
                // Tracks sit on different channels so each keeps its own program.
                Assert.NotEqual(midi.Events[0].OfType<NoteOnEvent>().First().Channel,
                    midi.Events[1].OfType<NoteOnEvent>().First().Channel);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ToMidi_OfOneBarStartsItAtZeroAndJoinsTiedNotes()
        {
            var score = AudioTestFiles.CreateScore();
            var bar = score.Tracks[0].Staffs[0].Bars[1].Voices[0];
            // G4 tied into the A4 beat, respelled as G4: one G4 of two quarters.
            bar.Beats[1].Notes[0].Step = 'G';
            bar.Beats[0].Notes[0].IsTieStart = true;
            bar.Beats[1].Notes[0].IsTieStop = true;
            score.Finish();
            var file = AudioTestFiles.TempFile(".mid");
            try
            {
                MusicXmlToAudio.ToMidi(score, file, 1, 1);
                var midi = new MidiFile(file, false);

                // Only the second bar is written, moved to tick 0: the two tied G4s become one
                // note of two quarters (1920 ticks), followed by B4 (71) and C5 (72) at a quarter
                // each.
                Assert.Equal(new[] { (0L, 67, 1920), (1920L, 71, 960), (2880L, 72, 960) }, Notes(midi, 0));
                Assert.Equal(new[] { (0L, 43, 3840) }, Notes(midi, 1));
                Assert.Equal(3840, End(midi, 0));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}

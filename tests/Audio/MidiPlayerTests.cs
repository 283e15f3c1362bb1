/*
 * Checks MidiPlayer against MIDI files that MusicXmlToAudio.ToMidi writes from the shared two-bar
 * score, or that are built by hand with NAudio. One test renders a file to WAV through the
 * SoundFont that AudioTestFiles configures, with and without the melody. Others convert lengths
 * and positions between milliseconds and ticks under the player's own tempo and the file's tempo
 * changes. Each test that writes a file deletes it in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using Music.Audio2.Midi;
using Music.Audio2.SoundPlay;
using NAudio.Midi;
using NAudio.Wave;
using Xunit;

namespace Tests.Audio
{
    public class MidiPlayerTests
    {
        /// <summary>
        /// The samples of a 16-bit WAV file as floats, and its length.
        /// </summary>
        private static float[] ReadSamples(string wavFile, out TimeSpan length)
        {
            // SampleCount counts frames per channel, so multiplying by Channels sizes the buffer
            // for every interleaved sample; ToSampleProvider turns the 16-bit values into floats
            // between -1 and 1, and Take keeps only as many as Read actually filled.
            using var reader = new WaveFileReader(wavFile);
            length = reader.TotalTime;
            var samples = new float[reader.SampleCount * reader.WaveFormat.Channels];
            return samples.Take(reader.ToSampleProvider().Read(samples, 0, samples.Length)).ToArray();
        }

        /// <summary>
        /// Root mean square over the whole file, computed in double; an empty array makes Average
        /// throw.
        /// </summary>
        private static double Rms(float[] samples) => Math.Sqrt(samples.Average(s => (double)s * s));

        [Fact]
        public void ExportMidi2WavOrMp3_RendersTheScoreThroughTheSoundFontWithTheMelodySwitch()
        {
            // Must run before the player first touches SoundFontLibrary, which reads the JSON this
            // writes.
            AudioTestFiles.UseTestSoundFont();
            var midi = MusicXmlToAudio.ToMidi(AudioTestFiles.CreateScore());
            var wav = AudioTestFiles.TempFile(".wav");
            var player = new MidiPlayer();
            try
            {
                player.ExportMidi2WavOrMp3(midi, wav);
                var full = ReadSamples(wav, out var length);
                // Two 4/4 bars at 120 are eight quarters of 500 ms, which makes 4000 ms, with 10
                // ms of slack either way.
                Assert.InRange(length.TotalMilliseconds, 3990, 4010);
                // A peak above 0.05 shows that notes really sounded rather than silence being
                // written.
                Assert.True(full.Max(Math.Abs) > 0.05f);

                // With the melody off, the export must still last the whole score and not be
                // silent, but it must carry less energy than the full mix.
                player.IsMelodyEnable = false;
                player.ExportMidi2WavOrMp3(midi, wav);
                var accompaniment = ReadSamples(wav, out length);
                Assert.InRange(length.TotalMilliseconds, 3990, 4010);
                Assert.True(Rms(accompaniment) > 0.001);
                Assert.True(Rms(accompaniment) < Rms(full));
            }
            finally
            {
                File.Delete(midi);
                File.Delete(wav);
            }
        }

        [Fact]
        public void Tempo_ScalesTheLengthInMillisecondsButNotInTicks()
        {
            var midi = MusicXmlToAudio.ToMidi(AudioTestFiles.CreateScore());
            try
            {
                var player = new MidiPlayer { AudioFile = midi };
                // Both values come from the file: 500000 µs per quarter is 120, and the two tracks
                // sit on two channels.
                Assert.Equal(120, player.Tempo);
                Assert.Equal(2, player.CountOfChannels);

                player.Tempo = 240;

                // Only the values that name the tempo follow the player's tempo: 4000 ms × 120 /
                // 240 = 2000 ms, while the file length stays at 4000 ms and 7680 ticks (eight
                // quarters of 960).
                Assert.Equal(4000, player.GetLengthInMilliseconds(), 3);
                Assert.Equal(2000, player.GetLengthInMillisecondsWithTempo(), 3);
                Assert.Equal(7680, player.GetLengthInMidiTickWithTempo());
            }
            finally
            {
                File.Delete(midi);
            }
        }

        [Fact]
        public void Positions_ConvertBetweenMillisecondsAndTicksThroughTempoAndTempoChanges()
        {
            // 120 beats per minute for the first two quarters (1000 ms), then 60.
            var events = new MidiEventCollection(1, 960);
            events.AddEvent(new TempoEvent(500000, 0), 0);
            events.AddEvent(new TempoEvent(1000000, 1920), 0);
            // One note on channel 1 that lasts to tick 3840, where the track ends.
            var note = new NoteOnEvent(0, 1, 60, 100, 3840);
            events.AddEvent(note, 0);
            events.AddEvent(note.OffEvent, 0);
            events.AddEvent(new MetaEvent(MetaEventType.EndTrack, 0, 3840), 0);
            var midi = AudioTestFiles.TempFile(".mid");
            MidiFile.Export(midi, events);
            try
            {
                var player = new MidiPlayer { AudioFile = midi };
                // The first 1920 ticks at 500 ms per quarter take 1000 ms, and the next 1920 ticks
                // at 1000 ms per quarter take 2000 ms.
                Assert.Equal(1000 + 2000, player.GetLengthInMilliseconds(), 3);

                player.SetPositionInMilliseconds(2000);
                // 2000 ms passes the tempo change at 1000 ms (tick 1920), and the remaining 1000
                // ms at 1000 ms per quarter add 960 ticks.
                Assert.Equal(2880, player.GetPositionInMidiTick());
                Assert.Equal(2000, player.GetPositionInMillisecondsByMidi(), 3);

                // At twice the file's tempo, 750 ms played are 1500 ms of the file.
                player.Tempo = 240;
                player.SetPositionInMilliseconds(750);
                Assert.Equal(750, player.GetPositionInMilliseconds(), 3);
                Assert.Equal(1500, player.GetPositionInMillisecondsByMidi(), 3);
                // 1500 ms into the file is tick 1920 plus 500 ms at 1000 ms per quarter, which is
                // 480 ticks, so 2400.
                Assert.Equal(2400, player.GetPositionInMidiTick());
            }
            finally
            {
                File.Delete(midi);
            }
        }

        [Fact]
        public void Play_WithoutTheMidiFile_ThrowsAndStaysStopped()
        {
            // TempFile only builds a unique path, so no file exists there.
            var player = new MidiPlayer { AudioFile = AudioTestFiles.TempFile(".mid") };

            Assert.False(player.CanPlay);
            Assert.Throws<InvalidOperationException>(() => player.Play());
            // The failed Play leaves nothing behind: the player is stopped and is not marked as
            // processing a command.
            Assert.Equal(Music.AudioBase.Enum.PlayStatus.Stopped, player.PlayStatus);
            Assert.False(player.IsProcessingCommand);
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Music.MusicXml.Model;
using NAudio.Midi;

namespace Music.Audio2.Midi
{
    /// <summary>
    /// 曲谱转音频: writes a score as a standard MIDI file (type 1, 960 ticks per quarter, so MIDI
    /// ticks equal the score's ticks). Each score track becomes one MIDI track on its own channel
    /// (percussion on channel 10), track 0 also holding the tempo and the time signature.
    /// </summary>
    public static class MusicXmlToAudio
    {
        private const int TicksPerQuarterNote = 960;

        /// <summary>
        /// Writes the whole score to a new file in the temp folder and returns its path.
        /// </summary>
        public static string ToMidi(Score score)
        {
            return ToMidi(score, Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".mid"), -1, -1);
        }

        /// <summary>
        /// Writes the bars startBarIndex to endBarIndex (indexes of Score.MasterBars; -1: the first
        /// or the last bar) to midiFile, the first of them starting at tick 0, and returns midiFile.
        /// </summary>
        public static string ToMidi(Score score, string midiFile, int startBarIndex, int endBarIndex)
        {
            var masterBars = score.MasterBars;
            var first = startBarIndex < 0 ? 0 : startBarIndex;
            var last = endBarIndex < 0 ? masterBars.Count - 1 : endBarIndex;
            long offset = masterBars.Count > 0 ? masterBars[first].StartTime : 0;
            long end = masterBars.Count > 0 ? masterBars[last].EndTime : 0;

            var events = new MidiEventCollection(1, TicksPerQuarterNote);
            for (int t = 0; t < score.Tracks.Count; t++)
            {
                var track = score.Tracks[t];
                var channel = track.IsPercussion ? 10 : t < 9 ? t + 1 : t % 15 + 2;
                var trackEvents = new List<MidiEvent>
                {
                    new TextEvent(track.Name ?? "", MetaEventType.SequenceTrackName, 0),
                    new PatchChangeEvent(0, channel, Math.Max(0, (track.MidiInstrumentList.FirstOrDefault()?.Program ?? 1) - 1))
                };
                if (t == 0)
                {
                    trackEvents.Add(new TempoEvent(60000000 / score.GetTempo(), 0));
                    if (masterBars.Count > 0)
                    {
                        var bar = masterBars[first];
                        trackEvents.Add(new TimeSignatureEvent(0, bar.TimeSignatureNumerator,
                            (int)Math.Log2(bar.TimeSignatureDenominator), 24, 8));
                    }
                }

                foreach (var note in GetNotes(track, offset, end))
                {
                    var noteOn = new NoteOnEvent(note.Start, channel, note.Key, note.Velocity, (int)(note.End - note.Start));
                    trackEvents.Add(noteOn);
                    trackEvents.Add(noteOn.OffEvent);
                }

                events.AddTrack(trackEvents.OrderBy(e => e.AbsoluteTime).ThenBy(Order).ToList());
                events.AddEvent(new MetaEvent(MetaEventType.EndTrack, 0, Math.Max(end - offset, trackEvents.Max(e => e.AbsoluteTime))), t);
            }

            MidiFile.Export(midiFile, events);
            return midiFile;
        }

        /// <summary>
        /// Meta and program events first, then note offs before the note ons of the same tick.
        /// </summary>
        private static int Order(MidiEvent e) => e.CommandCode == MidiCommandCode.NoteOn ? 2 : e.CommandCode == MidiCommandCode.NoteOff ? 1 : 0;

        /// <summary>
        /// The sounding notes of every staff and voice of a track inside [offset, end), a tied note
        /// lengthening the note it continues.
        /// </summary>
        private static List<(long Start, long End, int Key, int Velocity)> GetNotes(Track track, long offset, long end)
        {
            var notes = new List<(long Start, long End, int Key, int Velocity)>();
            var tieIndexes = new Dictionary<Note, int>();
            var beats = track.Staffs.SelectMany(s => s.Bars).SelectMany(b => b.Voices).SelectMany(v => v.Beats)
                .Where(b => !b.IsRest && b.AbsoluteDisplayEndTime > b.AbsoluteDisplayStartTime
                            && b.AbsoluteDisplayStartTime >= offset && b.AbsoluteDisplayStartTime < end)
                .OrderBy(b => b.AbsoluteDisplayStartTime);
            foreach (var beat in beats)
            {
                var start = beat.AbsoluteDisplayStartTime - offset;
                var stop = Math.Min(beat.AbsoluteDisplayEndTime, end) - offset;
                foreach (var note in beat.Notes)
                {
                    if (note.IsTieStop && note.TieStartNote != null && tieIndexes.TryGetValue(note.TieStartNote, out var index))
                    {
                        notes[index] = (notes[index].Start, stop, notes[index].Key, notes[index].Velocity);
                        tieIndexes[note] = index;
                        continue;
                    }

                    // RealValue counts C4 as 48, MIDI as 60; a percussion note's RealValue is its MIDI key.
                    var key = note.IsPercussion ? note.RealValue : note.RealValue + 12;
                    if (key < 0 || key > 127) continue;
                    tieIndexes[note] = notes.Count;
                    notes.Add((start, stop, key, Math.Min(127, 16 * ((int)beat.Dynamic + 1))));
                }
            }

            return notes;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using NAudio.Midi;

namespace Music.Audio2.Midi.Extensions
{
    /// <summary>
    /// Time conversions of a MIDI file through its tempo map (all tempo events of all tracks).
    /// </summary>
    public static class MidiFileExt
    {
        /// <summary>
        /// Tempo of a file without tempo events: 120 beats per minute.
        /// </summary>
        public const int DefaultMicrosecondsPerQuarterNote = 500000;

        /// <summary>
        /// (tick, microseconds per quarter note) of each tempo change in time order, starting at tick 0.
        /// </summary>
        public static List<(long Tick, int MicrosecondsPerQuarterNote)> GetTempoMap(this MidiFile midiFile)
        {
            var map = midiFile.Events.SelectMany(track => track).OfType<TempoEvent>()
                .OrderBy(e => e.AbsoluteTime)
                .Select(e => (e.AbsoluteTime, e.MicrosecondsPerQuarterNote)).ToList();
            if (map.Count == 0 || map[0].AbsoluteTime > 0)
            {
                map.Insert(0, (0, DefaultMicrosecondsPerQuarterNote));
            }

            return map;
        }

        /// <summary>
        /// 曲速(每分钟拍数): the first tempo of the file.
        /// </summary>
        public static int GetTempo(this MidiFile midiFile)
        {
            return (int)Math.Round(60000000.0 / midiFile.GetTempoMap()[0].MicrosecondsPerQuarterNote);
        }

        /// <summary>
        /// 文件长度(MIDI刻): the time of the last event of any track (end of track included).
        /// </summary>
        public static long GetLengthInTicks(this MidiFile midiFile)
        {
            return midiFile.Events.SelectMany(track => track).Select(e => e.AbsoluteTime).DefaultIfEmpty(0).Max();
        }

        public static double TicksToMilliseconds(this MidiFile midiFile, long ticks)
        {
            return TicksToMilliseconds(midiFile.GetTempoMap(), midiFile.DeltaTicksPerQuarterNote, ticks);
        }

        public static long MillisecondsToTicks(this MidiFile midiFile, double milliseconds)
        {
            return MillisecondsToTicks(midiFile.GetTempoMap(), midiFile.DeltaTicksPerQuarterNote, milliseconds);
        }

        public static double TicksToMilliseconds(IList<(long Tick, int MicrosecondsPerQuarterNote)> tempoMap,
            int ticksPerQuarterNote, long ticks)
        {
            double ms = 0;
            for (int i = 0; i < tempoMap.Count && tempoMap[i].Tick < ticks; i++)
            {
                var end = i + 1 < tempoMap.Count ? Math.Min(tempoMap[i + 1].Tick, ticks) : ticks;
                ms += (end - tempoMap[i].Tick) * tempoMap[i].MicrosecondsPerQuarterNote / 1000.0 / ticksPerQuarterNote;
            }

            return ms;
        }

        public static long MillisecondsToTicks(IList<(long Tick, int MicrosecondsPerQuarterNote)> tempoMap,
            int ticksPerQuarterNote, double milliseconds)
        {
            double ms = 0;
            for (int i = 0; ; i++)
            {
                var msPerTick = tempoMap[i].MicrosecondsPerQuarterNote / 1000.0 / ticksPerQuarterNote;
                if (i + 1 == tempoMap.Count || ms + (tempoMap[i + 1].Tick - tempoMap[i].Tick) * msPerTick > milliseconds)
                {
                    return tempoMap[i].Tick + (long)Math.Round((milliseconds - ms) / msPerTick);
                }

                ms += (tempoMap[i + 1].Tick - tempoMap[i].Tick) * msPerTick;
            }
        }
    }
}

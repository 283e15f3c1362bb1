namespace Music.Audio2.SoundPlay
{
    using System.Collections.Generic;
    using System.Linq;
    using Music.Audio2.Midi.Extensions;
    using NAudio.Midi;

    /// <summary>
    /// A MIDI file read by NAudio.Midi: its channel messages in time order (with the track each one
    /// came from and its time in milliseconds at the file's own tempo) and its tempo map.
    /// </summary>
    internal class MidiSequence
    {
        public MidiSequence(string midiFile)
        {
            var file = new MidiFile(midiFile, false);
            TicksPerQuarterNote = file.DeltaTicksPerQuarterNote;
            TempoMap = file.GetTempoMap();
            Tempo = file.GetTempo();
            TrackCount = file.Tracks;
            LengthInTicks = file.GetLengthInTicks();
            LengthInMilliseconds = TicksToMilliseconds(LengthInTicks);
            Events = Enumerable.Range(0, file.Tracks)
                .SelectMany(track => file.Events[track].Where(e => e.CommandCode < MidiCommandCode.Sysex)
                    .Select(e => new SequenceEvent(e.AbsoluteTime, TicksToMilliseconds(e.AbsoluteTime), track, e.GetAsShortMessage())))
                .OrderBy(e => e.Tick)
                .ToList();
        }

        public int TicksPerQuarterNote { get; }
        public List<(long Tick, int MicrosecondsPerQuarterNote)> TempoMap { get; }

        /// <summary>
        /// 曲速(每分钟拍数), the first tempo of the file
        /// </summary>
        public int Tempo { get; }
        public int TrackCount { get; }
        public long LengthInTicks { get; }
        public double LengthInMilliseconds { get; }
        public List<SequenceEvent> Events { get; }

        public double TicksToMilliseconds(long ticks) => MidiFileExt.TicksToMilliseconds(TempoMap, TicksPerQuarterNote, ticks);

        public long MillisecondsToTicks(double milliseconds) => MidiFileExt.MillisecondsToTicks(TempoMap, TicksPerQuarterNote, milliseconds);
    }

    /// <summary>
    /// One channel message: status byte (command | channel) and two data bytes.
    /// </summary>
    internal readonly struct SequenceEvent
    {
        public SequenceEvent(long tick, double milliseconds, int track, int shortMessage)
        {
            Tick = tick;
            Milliseconds = milliseconds;
            Track = track;
            Command = shortMessage & 0xF0;
            Channel = shortMessage & 0x0F;
            Data1 = (shortMessage >> 8) & 0x7F;
            Data2 = (shortMessage >> 16) & 0x7F;
        }

        public long Tick { get; }
        public double Milliseconds { get; }
        public int Track { get; }
        public int Command { get; }
        public int Channel { get; }
        public int Data1 { get; }
        public int Data2 { get; }
        public bool IsNote => Command == 0x80 || Command == 0x90;
    }
}

/*
 * Builds score models in memory: blank scores with a fixed number of measures, single beats,
 * single notes from several pitch descriptions, and one-measure copies of an existing bar. The
 * note factories lead into one another. A three-character string is parsed into octave, step and
 * AccidentalType. The AccidentalType overload maps to a NoteAccidentalMode. The mode overload sets
 * the numeric alter. The MIDI-code factory resolves a spelling and passes it on as
 * NoteGenerateArgs. CreateScore combines these pieces, placing each note in its own measure as one
 * whole-note beat. CreateBlankScore resets the static Bar, Beat and Note counters, which every
 * later object creation shares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Music.MusicXml.Enums;
using Music.MusicXml.Model;

namespace Music.MusicXml.FeatureExtract
{
    public static class ScoreGenerate
    {

        /// <summary>
        /// Builds a score with one track and barNum measures. Each measure pairs a MasterBar, which
        /// carries the time signature, key and a linear tempo automation, with a Bar holding one
        /// empty voice. A barNum of zero or less makes no measures, which is how CreateScore gets
        /// an empty starting score.
        /// </summary>
        public static Model.Score CreateBlankScore(int barNum, int numerator = 4, int denominator = 4, int keySig = 0, int tempo = 110)
        {
            // The three static counters are reset before any object is created, so objects built
            // after this call count from zero again, whatever other scores were made earlier.
            Bar.GlobalBarId = 0;
            Beat.GlobalBeatId = 0;
            Note.GlobalNoteId = 0;
            var score = new Model.Score();
            // The loop below indexes Staffs[0] on this track, so it relies on the new track
            // already holding a staff at index 0.
            score.AddTrack(new Track(1));
            for (int i = 0; i < barNum; i++)
            {
                var mb = new MasterBar()
                {
                    TimeSignatureDenominator = denominator,
                    TimeSignatureNumerator = numerator,
                    KeySignature = keySig,
                    TempoAutomation = new Automation() { IsLinear = true, Type = AutomationType.Tempo, Value = tempo }
                };
                // The master bar is added to the score and the bar to the staff on each pass,
                // which keeps the two lists the same length and in the same order.
                score.AddMasterBar(mb);
                var bar = new Bar();
                bar.AddVoice(new Voice());
                score.Tracks[0].Staffs[0].AddBar(bar);
            }
            return score;
        }

        /// <summary>
        /// Builds a detached beat marked as edited. Its type string comes from GetDurationType, so
        /// an unlisted duration still gets "quarter".
        /// </summary>
        public static Beat CreateBeat(Duration duration = Duration.Whole, int dots = 0, int tupletNumerator = -1, int tupletDenominator = -1)
        {
            // When tupletNumerator is 3 the denominator is forced to 2 and the passed
            // tupletDenominator is ignored. Any other numerator, including the default -1, keeps
            // the passed denominator unchanged.
            return new Beat()
            {
                IsEdited = true,
                Duration = duration,
                Type = GetDurationType(duration),
                Dots = dots,
                TupletNumerator = tupletNumerator,
                TupletDenominator = tupletNumerator == 3 ? 2 : tupletDenominator
            };
        }
        /// <summary>
        /// Parses a fixed three-character code. The first character is a one-digit octave, the
        /// second is the step letter and the third is the integer value of an AccidentalType. Extra
        /// characters are ignored. A string shorter than three characters throws from Substring,
        /// and a non-digit in the first or third position throws from Convert.ToInt32, so octaves
        /// above 9 cannot be written.
        /// </summary>
        public static Model.Note CreateNote(string noteString)
        {
            int octave = Convert.ToInt32(noteString.Substring(0, 1));
            char step = Convert.ToChar(noteString.Substring(1, 1));
            // The cast does not check the value. An integer outside the enum reaches the next
            // overload and throws ArgumentOutOfRangeException there.
            var accident = (AccidentalType)Convert.ToInt32(noteString.Substring(2, 1));
            return CreateNote(octave, step, accident);
        }

        /// <summary>
        /// Maps each of the five supported AccidentalType values to its NoteAccidentalMode and
        /// passes it on, so the alter is always set in one place.
        /// </summary>
        public static Model.Note CreateNote(int octave, char step, AccidentalType accidentalType)
        {
            NoteAccidentalMode noteAccidentalMode;
            switch (accidentalType)
            {
                case AccidentalType.Sharp:
                    noteAccidentalMode = NoteAccidentalMode.ForceSharp;
                    break;
                case AccidentalType.Flat:
                    noteAccidentalMode = NoteAccidentalMode.ForceFlat;
                    break;
                case AccidentalType.DoubleFlat:
                    noteAccidentalMode = NoteAccidentalMode.FlatFlat;
                    break;
                case AccidentalType.DoubleSharp:
                    noteAccidentalMode = NoteAccidentalMode.DoubleSharp;
                    break;
                case AccidentalType.None:
                    noteAccidentalMode = NoteAccidentalMode.Default;
                    break;
                // Any AccidentalType not listed, for example a natural, is rejected here rather
                // than treated as no accidental.
                default:
                    throw new ArgumentOutOfRangeException(nameof(accidentalType));
            }
            return CreateNote(octave, step, noteAccidentalMode);
        }

        /// <summary>
        /// Turns the mode into a semitone offset, from -2 for FlatFlat through 0 for Default to +2
        /// for DoubleSharp, and stores both the mode and the offset on a new note.
        /// </summary>
        public static Model.Note CreateNote(int octave, char step, NoteAccidentalMode accidentalMode)
        {
            float tAlter;
            switch (accidentalMode)
            {
                case NoteAccidentalMode.ForceSharp:
                    tAlter = 1;
                    break;
                case NoteAccidentalMode.ForceFlat:
                    tAlter = -1;
                    break;
                case NoteAccidentalMode.FlatFlat:
                    tAlter = -2;
                    break;
                case NoteAccidentalMode.DoubleSharp:
                    tAlter = 2;
                    break;
                case NoteAccidentalMode.Default:
                    tAlter = 0;
                    break;
                // Modes not listed still produce a note. The mode is stored unchanged and the
                // alter is 0, so no exception is raised here.
                default:
                    tAlter = 0;
                    break;
            }
            return new Model.Note()
            {
                Octave = octave,
                Step = step,
                AccidentalMode = accidentalMode,
                Alter = tAlter
            };
        }

        /// <summary>
        /// Sets the mode and alter in one step from NoteGenerateArgs. Unlike the AccidentalType
        /// overload it does not throw: any accidental outside the four listed, None included,
        /// becomes Default with alter 0.
        /// </summary>
        public static Model.Note CreateNote(NoteGenerateArgs noteGenerateArgs)
        {
            var note = new Model.Note() { Octave = noteGenerateArgs.Octave, Step = noteGenerateArgs.Step };
            switch (noteGenerateArgs.Accident)
            {
                case AccidentalType.Sharp:
                    note.AccidentalMode = NoteAccidentalMode.ForceSharp;
                    note.Alter = 1;
                    break;
                case AccidentalType.Flat:
                    note.AccidentalMode = NoteAccidentalMode.ForceFlat;
                    note.Alter = -1;
                    break;
                case AccidentalType.DoubleFlat:
                    note.AccidentalMode = NoteAccidentalMode.FlatFlat;
                    note.Alter = -2;
                    break;
                case AccidentalType.DoubleSharp:
                    note.AccidentalMode = NoteAccidentalMode.DoubleSharp;
                    note.Alter = 2;
                    break;
                default:
                    note.Alter = 0;
                    note.AccidentalMode = NoteAccidentalMode.Default;
                    break;
            }
            return note;
        }

        /// <summary>
        /// 根据已知单音符编码（如59）生成单音符
        /// </summary>
        public static Model.Note CreateNoteByMidiNoteCode(int noteCode, AccidentalType accidentalType = AccidentalType.Sharp)
        {
            // Converts a MIDI key number into a spelled note. The octave comes from noteCode / 12
            // - 1, and the pitch class from noteCode % 12 selects a step letter compatible with
            // the requested accidental. For example, 61 with Sharp gives octave 4, class 1, so the
            // result is C sharp in octave 4. A pitch class with no spelling for the requested
            // accidental throws. So does any accidental outside the five checked here, before any
            // arithmetic is done.
            if (accidentalType != AccidentalType.None && accidentalType != AccidentalType.Sharp && accidentalType != AccidentalType.Flat && accidentalType != AccidentalType.DoubleSharp && accidentalType != AccidentalType.DoubleFlat)
                throw new ArgumentOutOfRangeException(nameof(accidentalType), $"本方法尚未支持的升降模式:{accidentalType}");

            // Integer division truncates toward zero. The octave formula therefore assumes a
            // non-negative code, and a negative code is caught only later by the default branch of
            // the pitch-class switch.
            int octave = noteCode / 12 - 1;
            char step;
            // Defaults to None so the natural spellings below need not set it. The result is
            // passed on to NoteGenerateArgs, not the requested accidental.
            var accidentalType2 = AccidentalType.None;
            switch (noteCode % 12)
            {
                case 0:
                    switch (accidentalType)
                    {
                        case AccidentalType.None:
                            step = 'C';
                            break;
                        // A B sharp sounds one semitone above B, so it belongs to the octave below
                        // the C it replaces. For example, 60 with Sharp gives octave 4 - 1 = 3,
                        // spelled B sharp 3.
                        case AccidentalType.Sharp:
                            octave--;
                            step = 'B';
                            accidentalType2 = AccidentalType.Sharp;
                            break;
                        case AccidentalType.DoubleFlat:
                            step = 'D';
                            accidentalType2 = AccidentalType.DoubleFlat;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(accidentalType), "错误的升降类型");
                    }
                    break;
                case 1:
                    switch (accidentalType)
                    {
                        case AccidentalType.Flat:
                            step = 'D';
                            accidentalType2 = AccidentalType.Flat;
                            break;
                        case AccidentalType.Sharp:
                            step = 'C';
                            accidentalType2 = AccidentalType.Sharp;
                            break;
                        case AccidentalType.DoubleSharp:
                            // B double sharp also lies in the octave below: 61 with DoubleSharp
                            // gives B double sharp in octave 3.
                            octave--;
                            step = 'B';
                            accidentalType2 = AccidentalType.DoubleSharp;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(accidentalType), "错误的升降类型");
                    }
                    break;
                case 2:
                    switch (accidentalType)
                    {
                        case AccidentalType.None:
                            step = 'D';
                            break;
                        case AccidentalType.DoubleSharp:
                            step = 'C';
                            accidentalType2 = AccidentalType.DoubleSharp;
                            break;
                        case AccidentalType.DoubleFlat:
                            step = 'E';
                            accidentalType2 = AccidentalType.DoubleFlat;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(accidentalType), "错误的升降类型");
                    }
                    break;
                case 3:
                    switch (accidentalType)
                    {
                        case AccidentalType.Flat:
                            step = 'E';
                            accidentalType2 = AccidentalType.Flat;
                            break;
                        case AccidentalType.Sharp:
                            step = 'D';
                            accidentalType2 = AccidentalType.Sharp;
                            break;
                        case AccidentalType.DoubleFlat:
                            step = 'F';
                            accidentalType2 = AccidentalType.DoubleFlat;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(accidentalType), "错误的升降类型");
                    }
                    break;
                case 4:
                    switch (accidentalType)
                    {
                        case AccidentalType.Flat:
                            step = 'F';
                            accidentalType2 = AccidentalType.Flat;
                            break;
                        case AccidentalType.None:
                            step = 'E';
                            break;
                        case AccidentalType.DoubleSharp:
                            step = 'D';
                            accidentalType2 = AccidentalType.DoubleSharp;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(accidentalType), "错误的升降类型");
                    }
                    break;
                case 5:
                    switch (accidentalType)
                    {
                        case AccidentalType.None:
                            step = 'F';
                            break;
                        case AccidentalType.Sharp:
                            step = 'E';
                            accidentalType2 = AccidentalType.Sharp;
                            break;
                        case AccidentalType.DoubleFlat:
                            step = 'G';
                            accidentalType2 = AccidentalType.DoubleFlat;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(accidentalType), "错误的升降类型");
                    }
                    break;
                case 6:
                    switch (accidentalType)
                    {
                        case AccidentalType.Flat:
                            step = 'G';
                            accidentalType2 = AccidentalType.Flat;
                            break;
                        case AccidentalType.Sharp:
                            step = 'F';
                            accidentalType2 = AccidentalType.Sharp;
                            break;
                        case AccidentalType.DoubleSharp:
                            step = 'E';
                            accidentalType2 = AccidentalType.DoubleSharp;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(accidentalType), "错误的升降类型");
                    }
                    break;
                case 7:
                    switch (accidentalType)
                    {
                        case AccidentalType.None:
                            step = 'G';
                            accidentalType2 = AccidentalType.None;
                            break;
                        case AccidentalType.DoubleSharp:
                            step = 'F';
                            accidentalType2 = AccidentalType.DoubleSharp;
                            break;
                        case AccidentalType.DoubleFlat:
                            step = 'A';
                            accidentalType2 = AccidentalType.DoubleFlat;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(accidentalType), "错误的升降类型");
                    }
                    break;
                case 8:
                    switch (accidentalType)
                    {
                        case AccidentalType.Flat:
                            step = 'A';
                            accidentalType2 = AccidentalType.Flat;
                            break;
                        case AccidentalType.Sharp:
                            step = 'G';
                            accidentalType2 = AccidentalType.Sharp;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(accidentalType), "错误的升降类型");
                    }
                    break;
                case 9:
                    switch (accidentalType)
                    {
                        case AccidentalType.None:
                            step = 'A';
                            accidentalType2 = AccidentalType.None;
                            break;
                        case AccidentalType.DoubleSharp:
                            step = 'G';
                            accidentalType2 = AccidentalType.DoubleSharp;
                            break;
                        case AccidentalType.DoubleFlat:
                            step = 'B';
                            accidentalType2 = AccidentalType.DoubleFlat;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(accidentalType), "错误的升降类型");
                    }
                    break;
                case 10:
                    switch (accidentalType)
                    {
                        case AccidentalType.Flat:
                            step = 'B';
                            accidentalType2 = AccidentalType.Flat;
                            break;
                        case AccidentalType.Sharp:
                            step = 'A';
                            accidentalType2 = AccidentalType.Sharp;
                            break;
                        case AccidentalType.DoubleFlat:
                            step = 'C';
                            // C double flat is written in the octave above the B-flat pitch it
                            // sounds. For example, 70 gives octave 5 and class 10, so DoubleFlat
                            // yields C double flat in octave 6.
                            octave++;
                            accidentalType2 = AccidentalType.DoubleFlat;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(accidentalType), "错误的升降类型");
                    }
                    break;
                case 11:
                    switch (accidentalType)
                    {
                        case AccidentalType.Flat:
                            step = 'C';
                            // C flat sounds as B, so it is spelled in the next octave up: 71 with
                            // Flat gives C flat in octave 6.
                            octave++;
                            accidentalType2 = AccidentalType.Flat;
                            break;
                        case AccidentalType.None:
                            step = 'B';
                            break;
                        case AccidentalType.DoubleSharp:
                            step = 'A';
                            accidentalType2 = AccidentalType.DoubleSharp;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(accidentalType), "错误的升降类型");
                    }
                    break;
                // Reached only when noteCode is negative, because C# % then gives a remainder
                // between -11 and -1.
                default:
                    throw new ApplicationException($"未能识别的音符编号:{noteCode}");
            }

            // Goes through the NoteGenerateArgs overload. That overload maps an unlisted
            // accidental to Default instead of throwing, though every value reaching it here is
            // one of the five handled.
            return CreateNote(new NoteGenerateArgs(octave, step, accidentalType2));
        }

        /// <summary>
        /// Parses each string with CreateNote(string). Select is lazy, so a malformed string throws
        /// partway through the loop in the other overload, after earlier notes already have
        /// measures. A null sequence throws from Select before that loop starts.
        /// </summary>
        public static Model.Score CreateScore(IEnumerable<string> strNotes, int keySig = 0)
        {
            return CreateScore(strNotes.Select(CreateNote), keySig);
        }

        /// <summary>
        /// Places every note in a measure of its own, as a single whole-note beat in the first
        /// voice of the only staff. Finish is then called once on the whole score.
        /// </summary>
        public static Model.Score CreateScore(IEnumerable<Note> notes, int keySig = 0)
        {
            if (notes == null)
                throw new ArgumentNullException(nameof(notes));
            // Zero bars leaves just the track and its staff. An empty note sequence therefore
            // produces a score with no measures, which still goes through Finish.
            var score = CreateBlankScore(0);
            var staff = score.Tracks[0].Staffs[0];
            foreach (var note in notes)
            {
                // Each pass appends both a master bar and a bar, so the bar just added is the last
                // one in the staff.
                score.AddNewMasterBarAndBar();
                var bar = staff.Bars.Last();
                // Looks up the master bar by the bar's index in the staff, which relies on the two
                // lists staying aligned one to one as built above.
                score.MasterBars[bar.IndexInStaff].CanExportDirection = false;
                var voice = bar.Voices[0];
                // The default beat is a whole note with no dots and no tuplet, so each measure
                // holds exactly one note value.
                var beat = CreateBeat();
                voice.AddBeat(beat);
                beat.AddNote(note);
            }
            // Finish runs after every note has been added, so whatever it computes sees the
            // complete score.
            score.Finish();
            return score;
        }

        /// <summary>
        /// Creates a detached bar holding one empty voice, the same shape CreateBlankScore gives
        /// each measure, for callers that add bars themselves.
        /// </summary>
        public static Bar CreateBar()
        {
            var voice = new Voice();
            var bar = new Bar();
            bar.AddVoice(voice);
            return bar;
        }

        /// <summary>
        /// Creates a detached master bar with the same defaults and linear tempo automation as
        /// CreateBlankScore, without adding it to any score.
        /// </summary>
        public static MasterBar CreateMasterBar(int numerator = 4, int denominator = 4, int keySignature = 0, int tempo = 110)
        {
            return new MasterBar()
            {
                TimeSignatureDenominator = denominator,
                TimeSignatureNumerator = numerator,
                KeySignature = keySignature,
                TempoAutomation = new Automation() { IsLinear = true, Type = AutomationType.Tempo, Value = tempo }
            };
        }

        /// <summary>
        /// 根据时值枚举，返回GP6内时值字符串
        /// </summary>
        public static string GetDurationType(Duration dur)
        {
            // Maps the seven listed durations to their text names. Sixteenth and shorter values
            // use numeric forms such as "16th" rather than words.
            switch (dur)
            {
                case Duration.Whole:
                    return "whole";
                case Duration.Half:
                    return "half";
                case Duration.Quarter:
                    return "quarter";
                case Duration.Eighth:
                    return "eighth";
                case Duration.Sixteenth:
                    return "16th";
                case Duration.ThirtySecond:
                    return "32nd";
                case Duration.SixtyFourth:
                    return "64th";
                // Any other Duration value falls back to "quarter" instead of throwing, so
                // CreateBeat always gets a type string.
                default:
                    return "quarter";
            }
        }

        /// <summary>
        /// 从某个小节对象所在的曲谱对象克隆出一个新的只有当前小节的曲谱
        /// </summary>
        public static Score CreateClonedScoreFromBar(this Bar sourceBar, int tempo)
        {
            // Builds a score holding only a copy of sourceBar, on one track and one staff. The bar
            // must be attached to a master bar and to a staff inside a track, because those
            // parents are read directly. The tempo argument replaces the source tempo both on the
            // score and in the new master bar's automation.
            if (sourceBar == null)
                throw new ArgumentNullException(nameof(sourceBar));
            var resultScore = new Score() { Tempo = tempo };
            // Only the time signature, key signature and key type are copied from the source
            // master bar. Every other master-bar setting starts from its default.
            var masterBar = new MasterBar()
            {
                TimeSignatureNumerator = sourceBar.MasterBar.TimeSignatureNumerator,
                TimeSignatureDenominator = sourceBar.MasterBar.TimeSignatureDenominator,
                KeySignature = sourceBar.MasterBar.KeySignature,
                KeySignatureType = sourceBar.MasterBar.KeySignatureType,
                TempoAutomation = new Automation() { IsLinear = true, Type = AutomationType.Tempo, Value = tempo }
            };
            resultScore.MasterBars.Add(masterBar);
            var sourceTrack = sourceBar.ParentStaff.ParentTrack;
            // The track copies the source's identity and tuning fields. The tuning array is cloned
            // so the copy does not share it, and a null StaffTuning on the source throws here.
            var track = new Track(0)
            {
                Id = sourceTrack.Id,
                Name = sourceTrack.Name,
                Capo = sourceTrack.Capo,
                Index = sourceTrack.Index,
                ShortName = sourceTrack.ShortName,
                StaffTuning = (int[])sourceTrack.StaffTuning.Clone(),
                IsPercussion = sourceTrack.IsPercussion,
                Divisions = sourceTrack.Divisions,
                TranspositionPitch = sourceTrack.TranspositionPitch,
                DisplayTranspositionPitch = sourceTrack.DisplayTranspositionPitch
            };
            // Playback info is cloned only when the source has it. Otherwise the new track keeps
            // whatever the Track constructor set.
            if (sourceTrack.PlaybackInfo != null)
                track.PlaybackInfo = sourceTrack.PlaybackInfo.Clone();
            resultScore.AddTrack(track);
            var staff = new Model.Staff();
            var bar = sourceBar.Clone();
            // The copied bar becomes the only staff, so every beat is pointed at staff index 0
            // whatever staff it came from in the source.
            foreach (var voice in bar.Voices)
                foreach (var beat in voice.Beats)
                    beat.StaffIndex = 0;
            staff.AddBar(bar);
            track.AddStaff(staff);
            // The result is deep-cloned again before it is returned, so the caller receives a
            // separate copy rather than the objects assembled above.
            return resultScore.DeepClone();
        }
    }
}

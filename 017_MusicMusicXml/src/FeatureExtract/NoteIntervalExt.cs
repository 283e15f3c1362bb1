/*
 * Interval arithmetic on notes given as step letter, octave and accidental: it names the interval
 * between two notes, finds the note a named interval above or below a note, and names chords from
 * ordered lists of interval names. Interval calculations reduce a note to two numbers. The first
 * is a diatonic level: octave*7 plus the letter's index. The second is a tone number in whole
 * tones: octave*6 plus the letter's offset, plus or minus 0.5 per sharp or flat. An interval is
 * the pair of level distance and tone distance, matched against _degreeInfos. Moving by an
 * interval takes the target letter from the level, then derives the accidental from the leftover
 * tone difference.
 */
using Music.MusicXml.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Music.MusicXml.FeatureExtract
{
    /// <summary>
    /// 两个音之间的度数
    /// 例如 C*#（C升半音） --(小三度)-- Eb(E降半音)
    /// </summary>
    public static class NoteIntervalExt
    {
        #region 计算某个音numberNoteDegree后是什么音符

        /// <summary>
        /// 在note之上，加几度是什么音符
        /// </summary>
        /// <param name="note"></param>
        /// <param name="degree"></param>
        /// <returns></returns>
        public static (int, char, NoteAccidentalMode) AddDegree(this Note note, string degree)
        {
            // Unpacks the note and delegates; the result is a tuple of (octave, step letter,
            // accidental), not a Note.
            var noteStep = note.Step;
            var noteOctave = note.Octave;
            var noteAccidentalMode = note.AccidentalMode;
            return AddDegree(degree, noteStep, noteOctave, noteAccidentalMode);
        }

        /// <summary>
        /// Works in two passes: the interval's level distance fixes the target letter and octave,
        /// then the tone distance from the original note to that natural letter is compared with
        /// the interval's tone distance to choose the accidental. Example: E4 plus 大三度 (level 2, 2
        /// tones) gives level 2+2=4, so G4; natural E to G is 1.5 tones, 2-1.5=0.5 gives
        /// ForceSharp, so G#4.
        /// </summary>
        public static (int, char, NoteAccidentalMode) AddDegree(string degree, char noteStep, int noteOctave, NoteAccidentalMode noteAccidentalMode)
        {
            // Names must match exactly; an unknown name throws instead of falling back to a
            // default.
            var degreeTemp = _degreeInfos.FirstOrDefault(v => v.Name == degree);
            if (degreeTemp == null)
                throw new ArgumentOutOfRangeException(nameof(degree), "未知的度数名称:" + degree);
            // Level distances here are never negative, so /7 carries whole octaves and %7 picks
            // the letter; e.g. B (6) plus 大二度 (1) gives 7, one octave up on C.
            var levelTemp = StepToLevel(noteStep) + degreeTemp.LevelDistance;
            var newOctave = levelTemp / 7;
            var octave = noteOctave + newOctave;
            var step = LevelToStep(levelTemp % 7);
            var firstDegreeToneNumber = GetToneNumberDistance(noteStep, noteOctave, noteAccidentalMode, step, octave, NoteAccidentalMode.Default);
            // If the needed alteration lies beyond one whole tone either way, past double sharp or
            // double flat, ToneNumberToAccidental throws.
            var accidental = ToneNumberToAccidental(degreeTemp.ToneNumberDistance - firstDegreeToneNumber);
            return (octave, step, accidental);

        }
        #endregion

        #region 计算某个音numberNoteDegree前是什么音符

        /// <summary>
        /// 在note之下，加几度是什么音符
        /// </summary>
        /// <param name="note"></param>
        /// <param name="degree"></param>
        /// <returns></returns>
        public static (int, char, NoteAccidentalMode) SubtractDegree(this Note note, string degree)
        {
            var noteStep = note.Step;
            var noteOctave = note.Octave;
            var noteAccidentalMode = note.AccidentalMode;
            return SubtractDegree(degree, noteStep, noteOctave, noteAccidentalMode);
        }

        /// <summary>
        /// Mirror of AddDegree: the letter is found by stepping down the level distance, then the
        /// tone distance from that natural target up to the original note is compared with the
        /// interval's tone distance.
        /// </summary>
        public static (int, char, NoteAccidentalMode) SubtractDegree(string degree, char noteStep, int noteOctave, NoteAccidentalMode noteAccidentalMode)
        {
            var degreeTemp = _degreeInfos.FirstOrDefault(v => v.Name == degree);
            if (degreeTemp == null)
                throw new ArgumentOutOfRangeException(nameof(degree), "未知的度数名称:" + degree);
            // This can go negative, down to 6 minus the largest level distance in the table.
            var levelTemp = StepToLevel(noteStep) - degreeTemp.LevelDistance;
            // With C# truncating division, (level-6)/-7 counts the octaves to borrow: 0 for levels
            // 0..6, 1 for -1..-7, 2 for -8..-14; e.g. C (0) minus 小二度 (1) gives -1, so one octave
            // down.
            var newOctave = (levelTemp - 6) / -7;
            var octave = noteOctave - newOctave;
            // Adding back the borrowed octaves brings the level into 0..6, the only range
            // LevelToStep accepts.
            var step = LevelToStep(levelTemp + newOctave * 7);
            // A positive remainder means the natural target sits too far below the original note
            // and must be raised. Example: E4 minus 小三度 targets C4; natural C to E is 2 tones,
            // 2-1.5=0.5 gives ForceSharp, so C#4.
            var firstDegreeAccidental = ToneNumberToAccidental(GetToneNumberDistance(step, octave, NoteAccidentalMode.Default, noteStep, noteOctave, noteAccidentalMode) - degreeTemp.ToneNumberDistance);
            return (octave, step, firstDegreeAccidental);
        }
        #endregion

        #region 两音之间度数
        /// <summary>
        /// 计算两个音符之间的度数
        /// </summary>
        /// <param name="note1"></param>
        /// <param name="note2"></param>
        /// <returns></returns>
        /// <exception cref="ApplicationException"></exception>
        public static string DegreeTo(this Note note1, Note note2)
        {
            // Throws ApplicationException when the pair of distances matches no table entry.
            if (note1.TryDegreeTo(note2, out var degree))
            {
                return degree;
            }
            throw new ApplicationException("无法计算的度数");
        }

        /// <summary>
        /// 尝试计算度数
        /// </summary>
        /// <param name="note1"></param>
        /// <param name="note2"></param>
        /// <param name="degree"></param>
        /// <returns></returns>
        public static bool TryDegreeTo(this Note note1, Note note2, out string degree)
        {
            // Both distances are made absolute, so argument order does not matter; e.g. C4 and E4
            // give level 2 and 2 tones, named 大三度.
            var levelDistance = Math.Abs(note1.NoteLevelDistanceTo(note2));
            var toneDistance = Math.Abs(note1.ToneNumberDistanceTo(note2));
            return TryGetDegree(levelDistance, toneDistance, out degree);
        }

        /// <summary>
        /// 获取度数
        /// </summary>
        /// <param name="octave1"></param>
        /// <param name="step1"></param>
        /// <param name="accidentalMode1"></param>
        /// <param name="octave2"></param>
        /// <param name="step2"></param>
        /// <param name="accidentalMode2"></param>
        /// <param name="degree"></param>
        /// <returns></returns>
        public static bool TryDegreeTo(int octave1, char step1, NoteAccidentalMode accidentalMode1, int octave2, char step2, NoteAccidentalMode accidentalMode2, out string degree)
        {
            // These helpers subtract the second note from the first, the opposite sign from the
            // Note overloads; Math.Abs makes that irrelevant here.
            var levelDistance = Math.Abs(NoteLevelDistanceTo(octave1, step1, octave2, step2));
            var toneDistance = Math.Abs(ToneNumberDistanceTo(octave1, step1, accidentalMode1, octave2, step2, accidentalMode2));
            return TryGetDegree(levelDistance, toneDistance, out degree);
        }

        private static bool TryGetDegree(int levelDistance, float toneNumberDistance, out string degree)
        {
            degree = string.Empty;
            // The tolerance compares float tone distances, which here are always multiples of 0.5.
            // Pairs absent from the table, including anything past level 10, give false with
            // degree left empty.
            var test = _degreeInfos.FirstOrDefault(v => v.LevelDistance == levelDistance && Math.Abs(v.ToneNumberDistance - toneNumberDistance) < 0.0001);
            if (test == null)
            {
                return false;
            }
            degree = test.Name;
            return true;
        }
        #endregion

        #region 获取和弦名称
        /// <summary>
        /// Throws ApplicationException when no chord entry matches the list.
        /// </summary>
        public static ChordTypeAndName GetChordTypeAndName(List<string> degreeNameList)
        {
            if (TryGetChordTypeAndName(degreeNameList, out var chordTypeAndName))
            {
                return chordTypeAndName;
            }
            throw new ApplicationException("无法识别的和弦名称.");
        }
        /// <summary>
        /// Returns the first entry whose DegreesName equals the input in both length and order.
        /// Order matters: {大三度, 小三度} is 大三和弦 while {小三度, 大三度} is 小三和弦. An empty or unlisted list
        /// gives false with chordTypeAndName null.
        /// </summary>
        public static bool TryGetChordTypeAndName(List<string> degreeNameList, out ChordTypeAndName chordTypeAndName)
        {
            var test = ChordTypeAndNameList.FirstOrDefault(v =>
            {
                if (v.DegreesName.Length != degreeNameList.Count)
                {
                    return false;
                }
                for (var i = 0; i < v.DegreesName.Length; i++)
                {
                    if (v.DegreesName[i] != degreeNameList[i])
                    {
                        return false;
                    }
                }
                return true;
            });
            chordTypeAndName = test;
            return test != null;
        }
        #endregion

        #region level间距

        /// <summary>
        /// 计算两个音符之间自然音的距离
        /// </summary>
        /// <param name="note1"></param>
        /// <param name="note2"></param>
        /// <returns></returns>
        public static int NoteLevelDistanceTo(this Note note1, Note note2)
        {
            // Signed: positive when note2 is higher on the staff, e.g. C4 to E4 gives 30-28=2.
            return GetNoteLevel(note2) - GetNoteLevel(note1);
        }
        /// <summary>
        /// 计算两个音符之间自然音的距离
        /// </summary>
        /// <param name="octave1"></param>
        /// <param name="step1"></param>
        /// <param name="octave2"></param>
        /// <param name="step2"></param>
        /// <returns></returns>
        public static int NoteLevelDistanceTo(int octave1, char step1, int octave2, char step2)
        {
            // Sign runs first minus second, the reverse of the Note overload above.
            return GetNoteLevel(octave1, step1) - GetNoteLevel(octave2, step2);
        }

        public static int GetNoteLevel(this Note note)
        {
            return GetNoteLevel(note.Octave, note.Step);
        }
        public static int GetNoteLevel(int octave, char step)
        {
            // Diatonic index counted in letters from C of octave 0; e.g. E4 is 4*7+2=30.
            return octave * 7 + StepToLevel(step);
        }
        /// <summary>
        /// Only upper-case letters C to B are accepted; anything else throws.
        /// </summary>
        public static int StepToLevel(char step)
        {
            return step switch
            {
                'C' => 0,
                'D' => 1,
                'E' => 2,
                'F' => 3,
                'G' => 4,
                'A' => 5,
                'B' => 6,
                _ => throw new ArgumentOutOfRangeException(nameof(step), $"无法识别的Step:{step}"),
            };
        }

        /// <summary>
        /// Inverse of StepToLevel; only 0..6 is accepted, so callers must reduce levels modulo 7
        /// first.
        /// </summary>
        public static char LevelToStep(int level)
        {
            return level switch
            {
                0 => 'C',
                1 => 'D',
                2 => 'E',
                3 => 'F',
                4 => 'G',
                5 => 'A',
                6 => 'B',
                _ => throw new ArgumentOutOfRangeException(nameof(level), $"无法识别的Level:{level}"),
            };
        }
        #endregion

        #region 音高距离

        /// <summary>
        /// 计算两个音符的音高距离
        /// </summary>
        /// <param name="note1"></param>
        /// <param name="note2"></param>
        /// <returns></returns>
        public static float ToneNumberDistanceTo(this Note note1, Note note2)
        {
            // Signed tone difference, note2 minus note1.
            return note2.GetToneNumber() - note1.GetToneNumber();
        }

        /// <summary>
        /// 计算两个音符的音高距离
        /// </summary>
        /// <param name="octave1"></param>
        /// <param name="step1"></param>
        /// <param name="accidentalMode1"></param>
        /// <param name="octave2"></param>
        /// <param name="step2"></param>
        /// <param name="accidentalMode2"></param>
        /// <returns></returns>
        public static float ToneNumberDistanceTo(int octave1, char step1, NoteAccidentalMode accidentalMode1, int octave2, char step2, NoteAccidentalMode accidentalMode2)
        {
            // First minus second, the reverse of the Note overload above.
            return GetToneNumber(step1, octave1, accidentalMode1) - GetToneNumber(step2, octave2, accidentalMode2);
        }
        public static float GetToneNumberDistance(
            char noteStep1,
            int noteOctave1,
            NoteAccidentalMode noteAccidentalMode1,
            char noteStep2,
            int noteOctave2,
            NoteAccidentalMode noteAccidentalMode2
            )
        {
            // Second minus first; AddDegree and SubtractDegree rely on this direction.
            return GetToneNumber(noteStep2, noteOctave2, noteAccidentalMode2) - GetToneNumber(noteStep1, noteOctave1, noteAccidentalMode1);
        }

        public static float GetToneNumber(this Note note)
        {
            return GetToneNumber(note.Step, note.Octave, note.AccidentalMode);
        }

        /// <summary>
        /// Pitch in whole tones: letter offset, 6 tones per octave, and ±0.5 per sharp or flat;
        /// e.g. G#4 is 3.5+24+0.5=28.
        /// </summary>
        public static float GetToneNumber(char noteStep, int noteOctave, NoteAccidentalMode noteAccidentalMode)
        {
            var stepToneNumber = GetStepToneNumber(noteStep);
            var accidentalToneNumber = AccidentalToToneNumber(noteAccidentalMode);
            return stepToneNumber + noteOctave * 6 + accidentalToneNumber;
        }

        /// <summary>
        /// E-F and B-C are half steps, hence E=2 to F=2.5, and B=5.5 to the next octave's C at 6.
        /// </summary>
        private static float GetStepToneNumber(char step)
        {
            return step switch
            {
                'C' => 0,
                'D' => 1,
                'E' => 2,
                'F' => 2.5f,
                'G' => 3.5f,
                'A' => 4.5f,
                'B' => 5.5f,
                _ => throw new ArgumentOutOfRangeException(nameof(step), $"无法识别的Step:{step}"),
            };
        }

        /// <summary>
        /// ForceNatural and Default both count as no alteration.
        /// </summary>
        private static float AccidentalToToneNumber(NoteAccidentalMode accidentalMode)
        {
            return accidentalMode switch
            {
                NoteAccidentalMode.ForceSharp => 0.5f,
                NoteAccidentalMode.DoubleSharp => 1f,
                NoteAccidentalMode.ForceFlat => -0.5f,
                NoteAccidentalMode.FlatFlat => -1f,
                NoteAccidentalMode.Default => 0f,
                NoteAccidentalMode.ForceNatural => 0f,
                _ => throw new ArgumentOutOfRangeException(nameof(accidentalMode), $"错误的升降符号{accidentalMode}"),
            };
        }

        /// <summary>
        /// Exact float matches work because inputs are differences of multiples of 0.5. Zero maps
        /// to Default, never ForceNatural, and anything outside ±1 throws.
        /// </summary>
        private static NoteAccidentalMode ToneNumberToAccidental(float toneNumber)
        {
            return toneNumber switch
            {
                1 => NoteAccidentalMode.DoubleSharp,
                0.5f => NoteAccidentalMode.ForceSharp,
                0f => NoteAccidentalMode.Default,
                -0.5f => NoteAccidentalMode.ForceFlat,
                -1f => NoteAccidentalMode.FlatFlat,
                _ => throw new ArgumentOutOfRangeException(nameof(toneNumber), $"错误的音数值{toneNumber}"),
            };
        }
        #endregion

        /// <summary>
        /// Each interval has a name, a level distance (letters apart, 0 for unison) and a tone
        /// distance in whole tones; e.g. 纯五度 is 4 letters and 3.5 tones. No two entries share a
        /// name or a (level, tone) pair, so lookups by either are unambiguous. Only intervals
        /// listed here can be added, subtracted or recognised.
        /// </summary>
        private static readonly List<DegreeInfo> _degreeInfos = new List<DegreeInfo>()
        {
            new DegreeInfo("纯一度",0,0f),
            new DegreeInfo("增一度",0,0.5f),
            new DegreeInfo("小二度",1,0.5f),
            new DegreeInfo("大二度",1,1f),
            new DegreeInfo("增二度",1,1.5f),
            new DegreeInfo("减三度",2,1f),
            new DegreeInfo("小三度",2,1.5f),
            new DegreeInfo("大三度",2,2f),
            new DegreeInfo("减四度",3,2f),
            new DegreeInfo("纯四度",3,2.5f),
            new DegreeInfo("增四度",3,3f),
            new DegreeInfo("倍减五度",4,2.5f),
            new DegreeInfo("减五度",4,3f),
            new DegreeInfo("纯五度",4,3.5f),
            new DegreeInfo("增五度",4,4f),
            new DegreeInfo("小六度",5,4),
            new DegreeInfo("大六度",5,4.5f),
            new DegreeInfo("减七度",6,4.5f),
            new DegreeInfo("小七度",6,5f),
            new DegreeInfo("大七度",6,5.5f),
            new DegreeInfo("减八度",7,5.5f),
            new DegreeInfo("纯八度",7,6),
            new DegreeInfo("增八度",7,6.5f),
            new DegreeInfo("小九度",8,6.5f),
            new DegreeInfo("大九度",8,7f),
            new DegreeInfo("小十度",9,7.5f),
            new DegreeInfo("纯十一度",10,8.5f),
        };

        /// <summary>
        /// Each chord has a category, a name and the ordered interval names between successive
        /// chord tones; e.g. 大三和弦 is 大三度 then 小三度.
        /// </summary>
        public static readonly List<ChordTypeAndName> ChordTypeAndNameList = new List<ChordTypeAndName>()
        {
            new ChordTypeAndName("原位三和弦", "大三和弦", new string[]{"大三度","小三度"}),
            new ChordTypeAndName("原位三和弦", "小三和弦", new string[]{"小三度","大三度"}),
            new ChordTypeAndName("原位三和弦", "增三和弦", new string[]{"大三度","大三度"}),
            new ChordTypeAndName("原位三和弦", "减三和弦", new string[]{"小三度","小三度"}),
            new ChordTypeAndName("三和弦第一转位", "大六和弦", new string[]{"小三度","纯四度"}),
            new ChordTypeAndName("三和弦第一转位", "小六和弦", new string[]{"大三度","纯四度"}),
            new ChordTypeAndName("三和弦第一转位", "增六和弦", new string[]{"大三度","减四度"}),
            new ChordTypeAndName("三和弦第一转位", "减六和弦", new string[]{"小三度","增四度"}),
            new ChordTypeAndName("三和弦第二转位", "大四六和弦", new string[]{"纯四度","大三度"}),
            new ChordTypeAndName("三和弦第二转位", "小四六和弦", new string[]{"纯四度","小三度"}),
            new ChordTypeAndName("三和弦第二转位", "增四六和弦", new string[]{"减四度","大三度"}),
            new ChordTypeAndName("三和弦第二转位", "减四六和弦", new string[]{"增四度","小三度"}),
            new ChordTypeAndName("原位七和弦", "大小七和弦", new string[]{"大三度","小三度","小三度"}),
            new ChordTypeAndName("原位七和弦", "小七和弦", new string[]{"小三度","大三度","小三度"}),
            new ChordTypeAndName("原位七和弦", "半减七和弦", new string[]{"小三度","小三度","大三度"}),
            new ChordTypeAndName("原位七和弦", "减七和弦", new string[]{"小三度","小三度","小三度"}),
            new ChordTypeAndName("原位七和弦", "大七和弦", new string[]{"大三度","小三度","大三度"}),
            new ChordTypeAndName("原位七和弦", "增大七和弦", new string[]{"大三度","大三度","小三度"}),
            new ChordTypeAndName("原位七和弦", "小大七和弦", new string[]{"小三度","大三度","大三度"}),
            new ChordTypeAndName("七和弦第一转位", "大小五六和弦", new string[]{"小三度","小三度","大二度"}),
            new ChordTypeAndName("七和弦第一转位", "小五六和弦", new string[]{"大三度","小三度","大二度"}),
            new ChordTypeAndName("七和弦第一转位", "半减五六和弦", new string[]{"小三度","大三度","大二度"}),
            new ChordTypeAndName("七和弦第一转位", "减五六和弦", new string[]{"小三度","小三度","增二度"}),
            new ChordTypeAndName("七和弦第一转位", "大五六和弦", new string[]{"小三度","大三度","小二度"}),
            new ChordTypeAndName("七和弦第一转位", "增大五六和弦", new string[]{"大三度","小三度","小二度"}),
            new ChordTypeAndName("七和弦第一转位", "小大五六和弦", new string[]{"大三度","大三度","小二度"}),
            new ChordTypeAndName("七和弦第二转", "大小三四和弦", new string[]{"小三度","大二度","大三度"}),
            new ChordTypeAndName("七和弦第二转", "小三四和弦", new string[]{"小三度","大二度","小三度"}),
            new ChordTypeAndName("七和弦第二转", "半减三四和弦", new string[]{"大三度","大二度","小三度"}),
            new ChordTypeAndName("七和弦第二转", "减三四和弦", new string[]{"小三度","增二度","小三度"}),
            new ChordTypeAndName("七和弦第二转", "大三四和弦", new string[]{"大三度","小二度","大三度"}),
            new ChordTypeAndName("七和弦第二转", "增大三四和弦", new string[]{"小三度","小二度","大三度"}),
            new ChordTypeAndName("七和弦第二转", "小大三四和弦", new string[]{"大三度","小二度","小三度"}),
            new ChordTypeAndName("七和弦第三转位", "大小二和弦", new string[]{"大二度","大三度","小三度"}),
            new ChordTypeAndName("七和弦第三转位", "小二和弦", new string[]{"大二度","小三度","大三度"}),
            new ChordTypeAndName("七和弦第三转位", "半减二和弦", new string[]{"大二度","小三度","小三度"}),
            new ChordTypeAndName("七和弦第三转位", "减二和弦", new string[]{"增二度","小三度","小三度"}),
            new ChordTypeAndName("七和弦第三转位", "大二和弦", new string[]{"小二度","大三度","小三度"}),
            new ChordTypeAndName("七和弦第三转位", "增大二和弦", new string[]{"小二度","大三度","大三度"}),
            new ChordTypeAndName("七和弦第三转位", "小大二和弦", new string[]{"小二度","小三度","大三度"}),
        };
    }
    /// <summary>
    /// One chord entry. DegreesName keeps the array passed in and has no setter, while Type and
    /// Name can be reassigned.
    /// </summary>
    public class ChordTypeAndName
    {
        public ChordTypeAndName(string type, string name, string[] degreesName)
        {
            Type = type;
            Name = name;
            DegreesName = degreesName;
        }
        public string Type { get; set; }
        public string Name { get; set; }
        public string[] DegreesName { get; }
        /// <summary>
        /// The interval list is left out of the text.
        /// </summary>
        public override string ToString()
        {
            return "Type:" + Type + " Name:" + Name;
        }
    }
    /// <summary>
    /// One interval entry. AddDegree and SubtractDegree use both distances, and TryGetDegree
    /// matches on them.
    /// </summary>
    public class DegreeInfo
    {
        public DegreeInfo(string name, int levelDistance, float toneNumberDistance)
        {
            Name = name;
            LevelDistance = levelDistance;
            ToneNumberDistance = toneNumberDistance;
        }
        public string Name { get; set; }
        public int LevelDistance { get; set; }
        public float ToneNumberDistance { get; set; }

    }
}

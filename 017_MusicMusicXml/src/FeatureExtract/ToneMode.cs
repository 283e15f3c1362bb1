/*
 * Holds static music-theory tables for scale analysis: a fixed catalogue of named modes, each
 * described by ascending and descending interval-name arrays, plus per-key tables that pair each
 * major key signature with a starting pitch value and a step letter. GetKeyNoteIndex and IsKeyTone
 * both look the key up in the start-value dictionary, reduce a pitch to an offset 0..11 above that
 * value, and test it against the seven natural-major offsets in LazyLstKeyBaseTones;
 * GetKeyNoteIndex also checks the written step letter. The key tables are built lazily on first
 * read, while the mode catalogue is filled once by the static constructor and then exposed
 * read-only. No method here changes a table after it is built.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Music.MusicXml.Knowledge;
using Music.MusicXml.Model;

namespace Music.MusicXml.FeatureExtract
{
    /// <summary>
    /// 调式扩展
    /// </summary>
    public static class ToneModeExt
    {
        //调号-起始单音值-步名称
        static readonly Lazy<Dictionary<KeySigType, KeySigStartNoteStep>> LazyKeySigStartNoteStep
            = new Lazy<Dictionary<KeySigType, KeySigStartNoteStep>>(GetKeySigStartNoteStep);
        //调号-单音相差值
        static readonly Lazy<List<KeyValuePair<KeySigType, int>>> LazyKeyNoteToneChange
            = new Lazy<List<KeyValuePair<KeySigType, int>>>(GetKeyNoteToneChange);
        //调内基础音（自然大调）
        public static readonly Lazy<List<int>> LazyLstKeyBaseTones = new Lazy<List<int>>(() =>
            {
                // Semitone offsets, within one twelve-step octave, of the seven natural-major
                // degrees; a value's position in this list is its 0-based degree, so offset 7
                // gives degree 4 and offset 6 gives IndexOf -1. Both lookup methods reduce pitches
                // modulo 12 before searching here, so entries must stay within 0..11.
                return new List<int>
                {
                    0,2,4,5,7,9,11
                };
            });
        /// <summary>
        /// Set only by the static constructor; the ReadOnlyCollection wraps the builder list, whose
        /// reference does not escape, so callers read the modes in insertion order but cannot add,
        /// remove or replace entries.
        /// </summary>
        public static IReadOnlyList<ToneMode> ToneModes { get; }
        /// <summary>
        /// The static constructor runs once, before the first use of any static member, so even a
        /// call to IsKeyTone builds the whole mode catalogue; the Lazy fields are created by their
        /// initializers before this body runs, but their tables are only built when first read.
        /// </summary>
        static ToneModeExt()
        {
            // Entries are appended in a fixed order that callers see through ToneModes: thirteen
            // Western modes (six with ToneModeTypes.Size, then seven church modes), five five-tone
            // modes, twenty six-tone modes and fifteen seven-tone modes.
            List<ToneMode> tms = new List<ToneMode>();
            // Each UpDegrees entry names the interval from one scale tone to the next going up,
            // ending with the step back to the octave, so the array length equals the number of
            // tones: seven here, five or six for the pentatonic and hexatonic entries. DownDegrees
            // holds the intervals in descending order.
            tms.Add(new ToneMode()
            {
                Name = "自然大调",
                ToneModeArea = ToneModeAreas.Western,
                ToneModeType = ToneModeTypes.Size,
                UpDegrees = new string[] { "大二度", "大二度", "小二度", "大二度", "大二度", "大二度", "小二度" },
                DownDegrees = new string[] { "小二度", "大二度", "大二度", "大二度", "小二度", "大二度", "大二度" }
            });
            // The two harmonic entries are the only ones that use 增二度; code that maps interval
            // names to sizes must handle it, as well as 小三度 from the Chinese modes.
            tms.Add(new ToneMode()
            {
                Name = "和声大调",
                ToneModeArea = ToneModeAreas.Western,
                ToneModeType = ToneModeTypes.Size,
                UpDegrees = new string[] { "大二度", "大二度", "小二度", "大二度", "小二度", "增二度", "小二度" },
                DownDegrees = new string[] { "小二度", "增二度", "小二度", "大二度", "小二度", "大二度", "大二度" }
            });
            // DownDegrees is not simply UpDegrees reversed for every entry: here the reversed
            // ascending array would start with 小二度, but the stored descending array starts with
            // 大二度, so read DownDegrees directly for descending lines.
            tms.Add(new ToneMode()
            {
                Name = "旋律大调",
                ToneModeArea = ToneModeAreas.Western,
                ToneModeType = ToneModeTypes.Size,
                UpDegrees = new string[] { "大二度", "大二度", "小二度", "大二度", "大二度", "大二度", "小二度" },
                DownDegrees = new string[] { "大二度", "大二度", "小二度", "大二度", "小二度", "大二度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "自然小调",
                ToneModeArea = ToneModeAreas.Western,
                ToneModeType = ToneModeTypes.Size,
                UpDegrees = new string[] { "大二度", "小二度", "大二度", "大二度", "小二度", "大二度", "大二度" },
                DownDegrees = new string[] { "大二度", "大二度", "小二度", "大二度", "大二度", "小二度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "和声小调",
                ToneModeArea = ToneModeAreas.Western,
                ToneModeType = ToneModeTypes.Size,
                UpDegrees = new string[] { "大二度", "小二度", "大二度", "大二度", "小二度", "增二度", "小二度" },
                DownDegrees = new string[] { "小二度", "增二度", "小二度", "大二度", "大二度", "小二度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "旋律小调",
                ToneModeArea = ToneModeAreas.Western,
                ToneModeType = ToneModeTypes.Size,
                UpDegrees = new string[] { "大二度", "小二度", "大二度", "大二度", "大二度", "大二度", "小二度" },
                DownDegrees = new string[] { "大二度", "大二度", "小二度", "大二度", "大二度", "小二度", "大二度" }
            });
            // Church modes share ToneModeTypes.Church, which separates them from the Size entries
            // even where arrays coincide: 伊奥尼亚调式 stores exactly the same UpDegrees and DownDegrees
            // as 自然大调.
            tms.Add(new ToneMode()
            {
                Name = "多利亚调式",
                ToneModeArea = ToneModeAreas.Western,
                ToneModeType = ToneModeTypes.Church,
                UpDegrees = new string[] { "大二度", "小二度", "大二度", "大二度", "大二度", "小二度", "大二度" },
                DownDegrees = new string[] { "大二度", "小二度", "大二度", "大二度", "大二度", "小二度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "弗里几亚调式",
                ToneModeArea = ToneModeAreas.Western,
                ToneModeType = ToneModeTypes.Church,
                UpDegrees = new string[] { "小二度", "大二度", "大二度", "大二度", "小二度", "大二度", "大二度" },
                DownDegrees = new string[] { "大二度", "大二度", "小二度", "大二度", "大二度", "大二度", "小二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "利底亚调式",
                ToneModeArea = ToneModeAreas.Western,
                ToneModeType = ToneModeTypes.Church,
                UpDegrees = new string[] { "大二度", "大二度", "大二度", "小二度", "大二度", "大二度", "小二度" },
                DownDegrees = new string[] { "小二度", "大二度", "大二度", "小二度", "大二度", "大二度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "混合利底亚调式",
                ToneModeArea = ToneModeAreas.Western,
                ToneModeType = ToneModeTypes.Church,
                UpDegrees = new string[] { "大二度", "大二度", "小二度", "大二度", "大二度", "小二度", "大二度" },
                DownDegrees = new string[] { "大二度", "小二度", "大二度", "大二度", "小二度", "大二度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "爱奥尼亚调式",
                ToneModeArea = ToneModeAreas.Western,
                ToneModeType = ToneModeTypes.Church,
                UpDegrees = new string[] { "大二度", "小二度", "大二度", "大二度", "小二度", "大二度", "大二度" },
                DownDegrees = new string[] { "大二度", "大二度", "小二度", "大二度", "大二度", "小二度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "伊奥尼亚调式",
                ToneModeArea = ToneModeAreas.Western,
                ToneModeType = ToneModeTypes.Church,
                UpDegrees = new string[] { "大二度", "大二度", "小二度", "大二度", "大二度", "大二度", "小二度" },
                DownDegrees = new string[] { "小二度", "大二度", "大二度", "大二度", "小二度", "大二度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "洛克里亚调式",
                ToneModeArea = ToneModeAreas.Western,
                ToneModeType = ToneModeTypes.Church,
                UpDegrees = new string[] { "小二度", "大二度", "大二度", "小二度", "大二度", "大二度", "大二度" },
                DownDegrees = new string[] { "大二度", "大二度", "大二度", "小二度", "大二度", "大二度", "小二度" }
            });
            // Five-tone entries use ToneModeTypes.FiveTones with five intervals each, mixing 大二度
            // and 小三度; each following entry's UpDegrees is the previous one rotated left by one
            // step, e.g. 宫 starts 大二度, 大二度, 小三度 and 商 starts 大二度, 小三度, 大二度.
            tms.Add(new ToneMode()
            {
                Name = "宫五声调式",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.FiveTones,
                UpDegrees = new string[] { "大二度", "大二度", "小三度", "大二度", "小三度" },
                DownDegrees = new string[] { "小三度", "大二度", "小三度", "大二度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "商五声调式",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.FiveTones,
                UpDegrees = new string[] { "大二度", "小三度", "大二度", "小三度", "大二度" },
                DownDegrees = new string[] { "大二度", "小三度", "大二度", "小三度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "角五声调式",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.FiveTones,
                UpDegrees = new string[] { "小三度", "大二度", "小三度", "大二度", "大二度" },
                DownDegrees = new string[] { "大二度", "大二度", "小三度", "大二度", "小三度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "徵五声调式",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.FiveTones,
                UpDegrees = new string[] { "大二度", "小三度", "大二度", "大二度", "小三度" },
                DownDegrees = new string[] { "小三度", "大二度", "大二度", "小三度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "羽五声调式",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.FiveTones,
                UpDegrees = new string[] { "小三度", "大二度", "大二度", "小三度", "大二度" },
                DownDegrees = new string[] { "大二度", "小三度", "大二度", "大二度", "小三度" }
            });
            #region 六声音阶
            // Six-tone modes come in four groups of five, each group with its own ToneModeTypes
            // value (SixTonesQingJiao, SixTonesBianZhi, SixTonesRen, SixTonesBianGong); every
            // array has six intervals drawn from 大二度, 小二度 and 小三度.
            tms.Add(new ToneMode()
            {
                Name = "宫六声调式（加清角）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SixTonesQingJiao,
                UpDegrees = new string[] { "大二度", "大二度", "小二度", "大二度", "大二度", "小三度" },
                DownDegrees = new string[] { "小三度", "大二度", "大二度", "小二度", "大二度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "商六声调式（加清角）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SixTonesQingJiao,
                UpDegrees = new string[] { "大二度", "小二度", "大二度", "大二度", "小三度", "大二度" },
                DownDegrees = new string[] { "大二度", "小三度", "大二度", "大二度", "小二度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "角六声调式（加清角）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SixTonesQingJiao,
                UpDegrees = new string[] { "小二度", "大二度", "大二度", "小三度", "大二度", "大二度" },
                DownDegrees = new string[] { "大二度", "大二度", "小三度", "大二度", "大二度", "小二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "徵六声调式（加清角）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SixTonesQingJiao,
                UpDegrees = new string[] { "大二度", "小三度", "大二度", "大二度", "小二度", "大二度" },
                DownDegrees = new string[] { "大二度", "小二度", "大二度", "大二度", "小三度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "羽六声调式（加清角）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SixTonesQingJiao,
                UpDegrees = new string[] { "小三度", "大二度", "大二度", "小二度", "大二度", "大二度" },
                DownDegrees = new string[] { "大二度", "大二度", "小二度", "大二度", "大二度", "小三度" }
            });
            // Same name order as the previous group (宫, 商, 角, 徵, 羽), with the parenthesised suffix
            // and ToneModeType telling the groups apart.
            tms.Add(new ToneMode()
            {
                Name = "宫六声调式（加变徵）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SixTonesBianZhi,
                UpDegrees = new string[] { "大二度", "大二度", "大二度", "小二度", "大二度", "小三度" },
                DownDegrees = new string[] { "小三度", "大二度", "小二度", "大二度", "大二度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "商六声调式（加变徵）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SixTonesBianZhi,
                UpDegrees = new string[] { "大二度", "大二度", "小二度", "大二度", "小三度", "大二度" },
                DownDegrees = new string[] { "大二度", "小三度", "大二度", "小二度", "大二度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "角六声调式（加变徵）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SixTonesBianZhi,
                UpDegrees = new string[] { "大二度", "小二度", "大二度", "小三度", "大二度", "大二度" },
                DownDegrees = new string[] { "大二度", "大二度", "小三度", "大二度", "小二度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "徵六声调式（加变徵）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SixTonesBianZhi,
                UpDegrees = new string[] { "大二度", "小三度", "大二度", "大二度", "大二度", "小二度" },
                DownDegrees = new string[] { "小二度", "大二度", "大二度", "大二度", "小三度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "羽六声调式（加变徵）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SixTonesBianZhi,
                UpDegrees = new string[] { "小三度", "大二度", "大二度", "大二度", "小二度", "大二度" },
                DownDegrees = new string[] { "大二度", "小二度", "大二度", "大二度", "大二度", "小三度" }
            });
            // Third six-tone group, again five entries in the same name order under SixTonesRen.
            tms.Add(new ToneMode()
            {
                Name = "宫六声调式（加闰）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SixTonesRen,
                UpDegrees = new string[] { "大二度", "大二度", "小三度", "大二度", "小二度", "大二度" },
                DownDegrees = new string[] { "大二度", "小二度", "大二度", "小三度", "大二度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "商六声调式（加闰）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SixTonesRen,
                UpDegrees = new string[] { "大二度", "小三度", "大二度", "小二度", "大二度", "大二度" },
                DownDegrees = new string[] { "大二度", "大二度", "小二度", "大二度", "小三度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "角六声调式（加闰）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SixTonesRen,
                UpDegrees = new string[] { "小三度", "大二度", "小二度", "大二度", "大二度", "大二度" },
                DownDegrees = new string[] { "大二度", "大二度", "大二度", "小二度", "大二度", "小三度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "徵六声调式（加闰）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SixTonesRen,
                UpDegrees = new string[] { "大二度", "小二度", "大二度", "大二度", "大二度", "小三度" },
                DownDegrees = new string[] { "小三度", "大二度", "大二度", "大二度", "小二度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "羽六声调式（加闰）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SixTonesRen,
                UpDegrees = new string[] { "小二度", "大二度", "大二度", "大二度", "小三度", "大二度" },
                DownDegrees = new string[] { "大二度", "小三度", "大二度", "大二度", "大二度", "小二度" }
            });
            // Last six-tone group; after it the seven-tone entries begin.
            tms.Add(new ToneMode()
            {
                Name = "宫六声调式（加变宫）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SixTonesBianGong,
                UpDegrees = new string[] { "大二度", "大二度", "小三度", "大二度", "大二度", "小二度" },
                DownDegrees = new string[] { "小二度", "大二度", "大二度", "小三度", "大二度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "商六声调式（加变宫）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SixTonesBianGong,
                UpDegrees = new string[] { "大二度", "小三度", "大二度", "大二度", "小二度", "大二度" },
                DownDegrees = new string[] { "大二度", "小二度", "大二度", "大二度", "小三度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "角六声调式（加变宫）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SixTonesBianGong,
                UpDegrees = new string[] { "小三度", "大二度", "大二度", "小二度", "大二度", "大二度" },
                DownDegrees = new string[] { "大二度", "大二度", "小二度", "大二度", "大二度", "小三度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "徵六声调式（加变宫）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SixTonesBianGong,
                UpDegrees = new string[] { "大二度", "大二度", "小二度", "大二度", "大二度", "小三度" },
                DownDegrees = new string[] { "小三度", "大二度", "大二度", "小二度", "大二度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "羽六声调式（加变宫）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SixTonesBianGong,
                UpDegrees = new string[] { "大二度", "小二度", "大二度", "大二度", "小三度", "大二度" },
                DownDegrees = new string[] { "大二度", "小三度", "大二度", "大二度", "小二度", "大二度" }
            });
            #endregion
            #region 七声音阶
            // Seven-tone entries form three groups of five (SevenTonesYaYue, SevenTonesQingYue,
            // SevenTonesYanYue) whose arrays use only 大二度 and 小二度; several repeat arrays found
            // elsewhere, e.g. 宫七声调式（雅乐） ascends like 利底亚调式, so matching on intervals alone can
            // return more than one mode.
            tms.Add(new ToneMode()
            {
                Name = "宫七声调式（雅乐）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SevenTonesYaYue,
                UpDegrees = new string[] { "大二度", "大二度", "大二度", "小二度", "大二度", "大二度", "小二度" },
                DownDegrees = new string[] { "小二度", "大二度", "大二度", "小二度", "大二度", "大二度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "商七声调式（雅乐）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SevenTonesYaYue,
                UpDegrees = new string[] { "大二度", "大二度", "小二度", "大二度", "大二度", "小二度", "大二度" },
                DownDegrees = new string[] { "大二度", "小二度", "大二度", "大二度", "小二度", "大二度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "角七声调式（雅乐）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SevenTonesYaYue,
                UpDegrees = new string[] { "大二度", "小二度", "大二度", "大二度", "小二度", "大二度", "大二度" },
                DownDegrees = new string[] { "大二度", "大二度", "小二度", "大二度", "大二度", "小二度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "徵七声调式（雅乐）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SevenTonesYaYue,
                UpDegrees = new string[] { "大二度", "大二度", "小二度", "大二度", "大二度", "大二度", "小二度" },
                DownDegrees = new string[] { "小二度", "大二度", "大二度", "大二度", "小二度", "大二度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "羽七声调式（雅乐）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SevenTonesYaYue,
                UpDegrees = new string[] { "大二度", "小二度", "大二度", "大二度", "大二度", "小二度", "大二度" },
                DownDegrees = new string[] { "大二度", "小二度", "大二度", "大二度", "大二度", "小二度", "大二度" }
            });
            // 宫七声调式（清乐） stores the same two arrays as 自然大调, and so does 徵七声调式（雅乐）.
            tms.Add(new ToneMode()
            {
                Name = "宫七声调式（清乐）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SevenTonesQingYue,
                UpDegrees = new string[] { "大二度", "大二度", "小二度", "大二度", "大二度", "大二度", "小二度" },
                DownDegrees = new string[] { "小二度", "大二度", "大二度", "大二度", "小二度", "大二度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "商七声调式（清乐）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SevenTonesQingYue,
                UpDegrees = new string[] { "大二度", "小二度", "大二度", "大二度", "大二度", "小二度", "大二度" },
                DownDegrees = new string[] { "大二度", "小二度", "大二度", "大二度", "大二度", "小二度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "角七声调式（清乐）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SevenTonesQingYue,
                UpDegrees = new string[] { "小二度", "大二度", "大二度", "大二度", "小二度", "大二度", "大二度" },
                DownDegrees = new string[] { "大二度", "大二度", "小二度", "大二度", "大二度", "大二度", "小二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "徵七声调式（清乐）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SevenTonesQingYue,
                UpDegrees = new string[] { "大二度", "大二度", "小二度", "大二度", "大二度", "小二度", "大二度" },
                DownDegrees = new string[] { "大二度", "小二度", "大二度", "大二度", "小二度", "大二度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "羽七声调式（清乐）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SevenTonesQingYue,
                UpDegrees = new string[] { "大二度", "小二度", "大二度", "大二度", "小二度", "大二度", "大二度" },
                DownDegrees = new string[] { "大二度", "大二度", "小二度", "大二度", "大二度", "小二度", "大二度" }
            });
            // 宫七声调式（燕乐） has the same UpDegrees as 混合利底亚调式, another case where only Name and the
            // type fields separate entries.
            tms.Add(new ToneMode()
            {
                Name = "宫七声调式（燕乐）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SevenTonesYanYue,
                UpDegrees = new string[] { "大二度", "大二度", "小二度", "大二度", "大二度", "小二度", "大二度" },
                DownDegrees = new string[] { "大二度", "小二度", "大二度", "大二度", "小二度", "大二度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "商七声调式（燕乐）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SevenTonesYanYue,
                UpDegrees = new string[] { "大二度", "小二度", "大二度", "大二度", "小二度", "大二度", "大二度" },
                DownDegrees = new string[] { "大二度", "大二度", "小二度", "大二度", "大二度", "小二度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "角七声调式（燕乐）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SevenTonesYanYue,
                UpDegrees = new string[] { "小二度", "大二度", "大二度", "小二度", "大二度", "大二度", "大二度" },
                DownDegrees = new string[] { "大二度", "大二度", "大二度", "小二度", "大二度", "大二度", "小二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "徵七声调式（燕乐）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SevenTonesYanYue,
                UpDegrees = new string[] { "大二度", "小二度", "大二度", "大二度", "大二度", "小二度", "大二度" },
                DownDegrees = new string[] { "大二度", "小二度", "大二度", "大二度", "大二度", "小二度", "大二度" }
            });
            tms.Add(new ToneMode()
            {
                Name = "羽七声调式（燕乐）",
                ToneModeArea = ToneModeAreas.ChineseNation,
                ToneModeType = ToneModeTypes.SevenTonesYanYue,
                UpDegrees = new string[] { "小二度", "大二度", "大二度", "大二度", "小二度", "大二度", "大二度" },
                DownDegrees = new string[] { "大二度", "大二度", "小二度", "大二度", "大二度", "大二度", "小二度" }
            });
            #endregion

            // Entries are structs, so indexing ToneModes returns copies, but each copy's UpDegrees
            // and DownDegrees still refer to the same arrays held in the catalogue.
            ToneModes = new ReadOnlyCollection<ToneMode>(tms);
        }
        /// <summary>
        /// 获取调内音对应的基础音
        /// </summary>
        /// <param name="realValue"></param>
        /// <param name="step"></param>
        /// <param name="keySig"></param>
        /// <returns></returns>
        public static int GetKeyNoteIndex(int realValue, char step, KeySigType keySig)
        {
            // Returns the 0-based scale degree (0..6) of a pitch within the major key keySig when
            // both its pitch and its written step letter fit the key, else -1. FirstOrDefault
            // scans the dictionary instead of indexing it, so a key missing from the table yields
            // a default struct (Value 0, Step '\0') rather than a KeyNotFoundException.
            KeySigStartNoteStep keySigStartNoteStep = KeySigStartNoteStep.FirstOrDefault(t => t.Key == keySig).Value;
            // Offset of the pitch from the key's starting value; e.g. for GMajor (55) a realValue
            // of 62 gives 7 and 50 gives -5.
            int retNote = realValue - keySigStartNoteStep.Value;
            // C# % keeps the sign of the dividend, so negative offsets are shifted up by 12 and
            // exact multiples map to 0: -5 becomes 7, -12 becomes 0, and 7 stays 7. The result is
            // always in 0..11.
            int rem = retNote > 0 ? retNote % 12 : retNote % 12 == 0 ? 0 : retNote % 12 + 12;
            // col is the degree index; offsets outside the major scale (1, 3, 6, 8, 10) give -1
            // and fall through to the final return. In the example, offset 7 gives col 4.
            int col = LazyLstKeyBaseTones.Value.IndexOf(rem);
            if(col != -1)
            {
                // Finds the letter this degree must be written with: the key's step letter
                // position in BaseKnowledge.StepsList plus col, wrapped at 7, so degree 4 of a key
                // starting on 'G' is the letter four places after 'G' in that list, counted
                // cyclically.
                int index = (BaseKnowledge.StepsList.IndexOf(keySigStartNoteStep.Step) + col) % 7;
                // Pitch alone is not enough: a value that lands on a scale offset but is written
                // with another letter fails here. This is also why CSharpMajor and DFlatMajor,
                // which share start value 49 but not their letter, give different results for the
                // same realValue and step.
                if(BaseKnowledge.StepsList[index] == step)
                {
                    // Returns the degree index, not the semitone offset: offset 7 returns 4.
                    return col;
                }
            }
            // -1 covers both a pitch outside the scale and an in-scale pitch with the wrong
            // letter; the return value does not tell them apart.
            return -1;
        }
        /// <summary>
        /// 是否是调内音
        /// </summary>
        /// <param name="keySig"></param>
        /// <param name="realValue"></param>
        /// <returns></returns>
        public static bool IsKeyTone(int keySig, int realValue)
        {
            // Unlike GetKeyNoteIndex, takes keySig as an int compared against each KeySigType cast
            // to int, and checks pitch only, not spelling. If no key matches, the default struct
            // supplies a start value of 0.
            int cur = KeySigStartNoteStep.FirstOrDefault(t => (int)t.Key == keySig).Value.Value;
            // Example with CMajor (48): realValue 61 gives 13 % 12 = 1, and 43 gives -5.
            int rem = (realValue - cur) % 12;
            // Same sign correction as in GetKeyNoteIndex: -5 becomes 7, so 43 counts as a key tone
            // of CMajor while 61, at offset 1, does not.
            rem = rem < 0 ? rem + 12 : rem;
            // True exactly when the offset is one of the seven natural-major offsets.
            return LazyLstKeyBaseTones.Value.IndexOf(rem) == -1 ? false : true;
        }

        /// <summary>
        /// Built on first read by Lazy&lt;T&gt;, whose default mode runs the factory once even
        /// under concurrent first access; every call returns the same Dictionary instance, so a
        /// change made through it is seen by both lookup methods.
        /// </summary>
        public static Dictionary<KeySigType, KeySigStartNoteStep> KeySigStartNoteStep => LazyKeySigStartNoteStep.Value;
        /// <summary>
        /// Fifteen major keys with start values from 47 (CFlatMajor) to 59 (BMajor), never
        /// decreasing in listed order. Enharmonic pairs share a value but keep their own letter:
        /// CSharpMajor and DFlatMajor are both 49 with 'C' and 'D', FSharpMajor and GFlatMajor both
        /// 54 with 'F' and 'G'; CFlatMajor sits one below CMajor yet keeps 'C'.
        /// </summary>
        private static Dictionary<KeySigType, KeySigStartNoteStep> GetKeySigStartNoteStep() => new Dictionary<KeySigType, KeySigStartNoteStep>
        {
            { KeySigType.CFlatMajor,new KeySigStartNoteStep(47,'C') },
            { KeySigType.CMajor,new KeySigStartNoteStep(48,'C') },
            { KeySigType.CSharpMajor,new KeySigStartNoteStep(49,'C') },
            { KeySigType.DFlatMajor,new KeySigStartNoteStep(49,'D') },
            { KeySigType.DMajor,new KeySigStartNoteStep(50,'D') },
            { KeySigType.EFlatMajor,new KeySigStartNoteStep(51,'E') },
            { KeySigType.EMajor,new KeySigStartNoteStep(52,'E') },
            { KeySigType.FMajor,new KeySigStartNoteStep(53,'F') },
            { KeySigType.FSharpMajor,new KeySigStartNoteStep(54,'F') },
            { KeySigType.GFlatMajor,new KeySigStartNoteStep(54,'G') },
            { KeySigType.GMajor,new KeySigStartNoteStep(55,'G') },
            { KeySigType.AFlatMajor,new KeySigStartNoteStep(56,'A') },
            { KeySigType.AMajor,new KeySigStartNoteStep(57,'A') },
            { KeySigType.BFlatMajor,new KeySigStartNoteStep(58,'B') },
            { KeySigType.BMajor,new KeySigStartNoteStep(59,'B') },
        };

        /// <summary>
        /// Built lazily in the same way as KeySigStartNoteStep and returned as the same List
        /// instance on every read.
        /// </summary>
        public static List<KeyValuePair<KeySigType, int>> KeyNoteToneChange => LazyKeyNoteToneChange.Value;
        /// <summary>
        /// An ordered list rather than a dictionary, so lookups must scan and listed order is kept;
        /// each number equals that key's start value minus 47, e.g. GMajor 55 - 47 = 8 and BMajor
        /// 59 - 47 = 12, with the enharmonic pairs again sharing 2 and 7.
        /// </summary>
        private static List<KeyValuePair<KeySigType, int>> GetKeyNoteToneChange() => new List<KeyValuePair<KeySigType, int>>
        {
            new KeyValuePair<KeySigType, int>(KeySigType.CFlatMajor, 0),    //降C大调
            new KeyValuePair<KeySigType, int>(KeySigType.CMajor, 1),	    //C大调
            new KeyValuePair<KeySigType, int>(KeySigType.CSharpMajor, 2),	//升C大调
            new KeyValuePair<KeySigType, int>(KeySigType.DFlatMajor, 2),	//降D大调
            new KeyValuePair<KeySigType, int>(KeySigType.DMajor, 3),	    //D大调
            new KeyValuePair<KeySigType, int>(KeySigType.EFlatMajor, 4),	//降E大调
            new KeyValuePair<KeySigType, int>(KeySigType.EMajor, 5),	    //E大调
            new KeyValuePair<KeySigType, int>(KeySigType.FMajor, 6),	    //F大调
            new KeyValuePair<KeySigType, int>(KeySigType.FSharpMajor,7),	//升F大调
            new KeyValuePair<KeySigType, int>(KeySigType.GFlatMajor, 7),	//降G大调
            new KeyValuePair<KeySigType, int>(KeySigType.GMajor, 8),	    //G大调
            new KeyValuePair<KeySigType, int>(KeySigType.AFlatMajor, 9),	//降A大调
            new KeyValuePair<KeySigType, int>(KeySigType.AMajor, 10),	    //A大调
            new KeyValuePair<KeySigType, int>(KeySigType.BFlatMajor, 11),	//降B大调
            new KeyValuePair<KeySigType, int>(KeySigType.BMajor, 12),	        //B大调
        };
    }

    /// <summary>
    /// 调号-起始单音值-步名称
    /// </summary>
    public struct KeySigStartNoteStep
    {
        /// <summary>
        /// KeySigStartNoteStep is a struct, so reading an entry from the dictionary yields a copy;
        /// setting Value or Step on that copy leaves the table unchanged.
        /// </summary>
        public KeySigStartNoteStep(int value, char step)
        {
            Value = value;
            Step = step;
        }
        /// <summary>
        /// 起始单音值
        /// </summary>
        public int Value { get; set; }
        /// <summary>
        /// 单音名称
        /// </summary>
        public char Step { get; set; }
    }
    /// <summary>
    /// A struct with settable properties and no constructor, so a default ToneMode has a null Name
    /// and null arrays; every catalogue entry sets all five properties. Copies of a ToneMode share
    /// the same UpDegrees and DownDegrees arrays, since arrays are reference types.
    /// </summary>
    public struct ToneMode
    {
        /// <summary>
        /// 调式名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 调式产生的区域（西方调式、中国民族调式……）
        /// </summary>
        public ToneModeAreas ToneModeArea { get; set; }
        /// <summary>
        /// 调式类别（大调、小调、教会调式、五声、六声……）
        /// </summary>
        public ToneModeTypes ToneModeType { get; set; }
        /// <summary>
        /// 上行相对应的度数关系
        /// </summary>
        public string[] UpDegrees { get; set; }
        /// <summary>
        /// 下行相对应的度数关系
        /// </summary>
        public string[] DownDegrees { get; set; }
    }
}

/*
 * Describes one instrument with a numeric MIDI instrument id, a display name, two alternate names,
 * a sound file and a free string Id, and provides a shared catalogue of such descriptions. The
 * catalogue is built once, on the first read of StandardInstrumentInfoList, by a Lazy factory that
 * creates every entry through the two-argument constructor plus object initialisers. The numeric
 * id has no setter, so it can only be set by the constructors or carried over by Clone, which
 * rebuilds through the constructor. In the catalogue InstrumentName is not unique: ids 48 and 49
 * share a name, as do 50 and 51 and 62 and 63, and so do their AlternateName1 values. A lookup by
 * those names therefore finds the first of each pair, while MidiInstrumentId and AlternateName2
 * tell them apart.
 */
using System;
using System.Collections.Generic;

namespace Music.AudioBase
{
    /// <summary>
    /// 乐器信息
    /// </summary>
    public class InstrumentInfo
    {
        /// <summary>
        /// Parameterless constructor that passes id 0 and name "Piano" to the two-argument
        /// constructor; AlternateName1, AlternateName2, InstrumentSound and Id stay null. The
        /// catalogue entry for id 0 has a different InstrumentName and holds "Piano" only in
        /// AlternateName1. A default instance therefore matches that entry when compared by
        /// MidiInstrumentId, but not when compared by InstrumentName.
        /// </summary>
        public InstrumentInfo() : this(0, "Piano")
        {
        }

        /// <summary>
        /// Sets the two values every instance is built from; the id is not range-checked and the
        /// name is stored even if null.
        /// </summary>
        public InstrumentInfo(int midiInstrumentId, string instrumentName)
        {
            // A get-only auto-property can be assigned only inside a constructor, which is why
            // Clone has to go through this constructor to keep the id.
            MidiInstrumentId = midiInstrumentId;
            // Unlike the id, InstrumentName keeps a public setter, so it can still be changed
            // later, including on shared catalogue entries.
            InstrumentName = instrumentName;
        }

        /// <summary>
        /// 乐器名称
        /// </summary>
        public string InstrumentName { get; set; }

        /// <summary>
        /// 乐器声音文件
        /// </summary>
        public string InstrumentSound { get; set; }

        /// <summary>
        /// 备选名称1
        /// </summary>
        public string AlternateName1 { get; set; }

        /// <summary>
        /// 备选名称2
        /// </summary>
        public string AlternateName2 { get; set; }
        /// <summary>
        /// Midi乐器ID
        /// </summary>
        public int MidiInstrumentId { get; }
        /// <summary>
        /// A string identifier kept separate from MidiInstrumentId; this class never sets it, so it
        /// is null on catalogue entries and default instances until a caller assigns it, and Clone
        /// copies it unchanged.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Returns a new instance with the same id and all five string properties, so changing the
        /// copy's settable properties leaves the source as it was; sharing the strings does no harm
        /// because strings are immutable. Any property added to this class must also be added to
        /// the initialiser below, or copies will lose its value.
        /// </summary>
        public InstrumentInfo Clone()
        {
            // The id has to go through the constructor because it has no setter; the other
            // properties are copied by the object initialiser, which runs right after
            // construction.
            return new InstrumentInfo(MidiInstrumentId, InstrumentName)
            {
                AlternateName1 = AlternateName1,
                AlternateName2 = AlternateName2,
                InstrumentSound = InstrumentSound,
                Id = Id
            };
        }

        /// <summary>
        /// 标准乐器列表
        /// </summary>
        public static List<InstrumentInfo> StandardInstrumentInfoList => LazyStandardInstrumentInfoList.Value;

        /// <summary>
        /// Backing store for StandardInstrumentInfoList. In its default mode, Lazy&lt;T&gt; runs
        /// the factory at most once, on the first read of Value, and makes concurrent first readers
        /// wait for that single result, so every caller gets the same List instance. The list and
        /// its entries are mutable and shared: adding, removing or editing through any reference
        /// changes what all later callers see. Clone an entry before changing it if the change must
        /// stay local.
        /// </summary>
        private static readonly Lazy<List<InstrumentInfo>> LazyStandardInstrumentInfoList =
            new Lazy<List<InstrumentInfo>>(() => new List<InstrumentInfo>
                                                 {
                                                     new InstrumentInfo(0, "钢琴")
                                                     {
                                                         // In each catalogue entry InstrumentName is a
                                                         // Chinese display name, AlternateName1 an English
                                                         // name, and AlternateName2 either a dotted category
                                                         // path like this one or a plain name;
                                                         // InstrumentSound and Id are never set here. Entries
                                                         // run in ascending MidiInstrumentId order with no
                                                         // repeated id, but ids have gaps (28 to 31, 44, 45
                                                         // and 120 among others have no entry). List index
                                                         // equals id only up to 27, and index 28 already
                                                         // holds id 32, so look entries up by
                                                         // MidiInstrumentId rather than by index.
                                                         AlternateName1 = "Piano",
                                                         AlternateName2 = "keyboard.piano.grand"
                                                     },
                                                     new InstrumentInfo(1, "键盘")
                                                     {
                                                         AlternateName1 = "Keyboard",
                                                         AlternateName2 = "Keyboard"
                                                     },
                                                     new InstrumentInfo(2, "电钢琴")
                                                     {
                                                         AlternateName1 = "ElectricPiano",
                                                         AlternateName2 = "ElectricPiano(2"
                                                     },
                                                     new InstrumentInfo(3, "酒吧钢琴")
                                                     {
                                                         AlternateName1 = "Honky-tonkPiano",
                                                         AlternateName2 = "keyboard.piano.honky-tonk"
                                                     },
                                                     new InstrumentInfo(4, "SOPRANO")
                                                     {
                                                         AlternateName1 = "SOPRANO",
                                                         AlternateName2 = "Soprano"
                                                     },
                                                     new InstrumentInfo(5, "电古钢琴")
                                                     {
                                                         AlternateName1 = "Clavinet",
                                                         AlternateName2 = "keyboard.clavichord.synth"
                                                     },
                                                     new InstrumentInfo(6, "大键琴")
                                                     {
                                                         AlternateName1 = "Harpsichord",
                                                         AlternateName2 = "keyboard.harpsichord"
                                                     },
                                                     new InstrumentInfo(7, "古钢琴")
                                                     {
                                                         AlternateName1 = "Clavichord",
                                                         AlternateName2 = "keyboard.clavichord"
                                                     },
                                                     new InstrumentInfo(8, "钢片琴")
                                                     {
                                                         AlternateName1 = "Celesta",
                                                         AlternateName2 = "keyboard.celesta"
                                                     },
                                                     new InstrumentInfo(9, "钟琴")
                                                     {
                                                         AlternateName1 = "Glockenspiel",
                                                         AlternateName2 = "pitched-percussion.glockenspiel"
                                                     },
                                                     new InstrumentInfo(10, "音乐盒")
                                                     {
                                                         AlternateName1 = "MusicBox",
                                                         AlternateName2 = "pitched-percussion.music-box"
                                                     },
                                                     new InstrumentInfo(11, "颤音琴")
                                                     {
                                                         AlternateName1 = "Vibraphone",
                                                         AlternateName2 = "pitched-percussion.vibraphone"
                                                     },
                                                     new InstrumentInfo(12, "马林巴木琴")
                                                     {
                                                         AlternateName1 = "Xylorimba",
                                                         AlternateName2 = "pitched-percussion.xylorimba"
                                                     },
                                                     new InstrumentInfo(13, "木琴")
                                                     {
                                                         AlternateName1 = "Xylophone",
                                                         AlternateName2 = "pitched-percussion.xylophone"
                                                     },
                                                     new InstrumentInfo(14, "管钟")
                                                     {
                                                         AlternateName1 = "TubularBells",
                                                         AlternateName2 = "pitched-percussion.tubular-bells"
                                                     },
                                                     new InstrumentInfo(15, "洋琴")
                                                     {
                                                         AlternateName1 = "Dulcimer",
                                                         AlternateName2 = "pitched-percussion.hammer-dulcimer"
                                                     },
                                                     new InstrumentInfo(16, "脚踏式风琴")
                                                     {
                                                         AlternateName1 = "Harmonium",
                                                         AlternateName2 = "keyboard.harmonium"
                                                     },
                                                     new InstrumentInfo(17, "打击风琴")
                                                     {
                                                         AlternateName1 = "PercussiveOrgan",
                                                         AlternateName2 = "keyboard.organ.percussive"
                                                     },
                                                     new InstrumentInfo(18, "摇滚风琴")
                                                     {
                                                         AlternateName1 = "RockOrgan",
                                                         AlternateName2 = "RockOrgan"
                                                     },
                                                     new InstrumentInfo(19, "踏板")
                                                     {
                                                         AlternateName1 = "Pedals",
                                                         AlternateName2 = "Pedals"
                                                     },
                                                     new InstrumentInfo(20, "簧风琴")
                                                     {
                                                         AlternateName1 = "ReedOrgan",
                                                         AlternateName2 = "keyboard.organ.reed"
                                                     },
                                                     new InstrumentInfo(21, "手风琴")
                                                     {
                                                         AlternateName1 = "Accordion",
                                                         AlternateName2 = "keyboard.accordion"
                                                     },
                                                     new InstrumentInfo(22, "口琴")
                                                     {
                                                         AlternateName1 = "Harmonica",
                                                         AlternateName2 = "wind.reed.harmonica"
                                                     },
                                                     new InstrumentInfo(23, "小型簧风琴")
                                                     {
                                                         AlternateName1 = "Melodeon",
                                                         AlternateName2 = "Melodeon"
                                                     },
                                                     new InstrumentInfo(24, "吉他")
                                                     {
                                                         AlternateName1 = "Guitar",
                                                         AlternateName2 = "pluck.guitar.nylon-string"
                                                     },
                                                     new InstrumentInfo(25, "原声吉他")
                                                     {
                                                         AlternateName1 = "AcousticGuitar",
                                                         AlternateName2 = "pluck.guitar.steel-string"
                                                     },
                                                     new InstrumentInfo(26, "爵士吉他")
                                                     {
                                                         AlternateName1 = "JazzGuitar",
                                                         AlternateName2 = "JazzGuitar(2"
                                                     },
                                                     new InstrumentInfo(27, "电吉他")
                                                     {
                                                         AlternateName1 = "ElectricGuitar",
                                                         AlternateName2 = "pluck.guitar.electric"
                                                     },
                                                     new InstrumentInfo(32, "原声贝司")
                                                     {
                                                         AlternateName1 = "AcousticBass",
                                                         AlternateName2 = "pluck.bass.acoustic"
                                                     },
                                                     new InstrumentInfo(33, "电贝司")
                                                     {
                                                         AlternateName1 = "ElectricBass",
                                                         AlternateName2 = "pluck.bass.electric"
                                                     },
                                                     new InstrumentInfo(35, "无品电贝司")
                                                     {
                                                         AlternateName1 = "FretlessBassGuitar",
                                                         AlternateName2 = "pluck.bass.fretless"
                                                     },
                                                     new InstrumentInfo(40, "小提琴")
                                                     {
                                                         AlternateName1 = "Violin",
                                                         AlternateName2 = "strings.violin"
                                                     },
                                                     new InstrumentInfo(41, "中提琴")
                                                     {
                                                         AlternateName1 = "Viola",
                                                         AlternateName2 = "strings.viola"
                                                     },
                                                     new InstrumentInfo(42, "大提琴")
                                                     {
                                                         AlternateName1 = "Violoncello",
                                                         AlternateName2 = "strings.cello"
                                                     },
                                                     new InstrumentInfo(43, "低音提琴")
                                                     {
                                                         AlternateName1 = "Contrabass",
                                                         AlternateName2 = "strings.contrabass"
                                                     },
                                                     new InstrumentInfo(46, "竖琴")
                                                     {
                                                         AlternateName1 = "Harp",
                                                         AlternateName2 = "pluck.harp"
                                                     },
                                                     new InstrumentInfo(47, "定音鼓")
                                                     {
                                                         AlternateName1 = "Timpani",
                                                         AlternateName2 = "drum.timpani"
                                                     },
                                                     new InstrumentInfo(48, "弦乐")
                                                     {
                                                         AlternateName1 = "Strings",
                                                         AlternateName2 = "Strings(2"
                                                     },
                                                     new InstrumentInfo(49, "弦乐")
                                                     {
                                                         AlternateName1 = "Strings",
                                                         AlternateName2 = "Strings"
                                                     },
                                                     new InstrumentInfo(50, "合成弦乐")
                                                     {
                                                         AlternateName1 = "SynthStrings",
                                                         AlternateName2 = "SynthStrings1"
                                                     },
                                                     new InstrumentInfo(51, "合成弦乐")
                                                     {
                                                         AlternateName1 = "SynthStrings",
                                                         AlternateName2 = "SynthStrings2"
                                                     },
                                                     new InstrumentInfo(52, "合唱")
                                                     {
                                                         AlternateName1 = "Choir",
                                                         AlternateName2 = "Choir"
                                                     },
                                                     new InstrumentInfo(53, "男中独唱")
                                                     {
                                                         AlternateName1 = "BaritoneSolo",
                                                         AlternateName2 = "SoloBaritone"
                                                     },
                                                     new InstrumentInfo(54, "声部")
                                                     {
                                                         AlternateName1 = "SynthVoice",
                                                         AlternateName2 = "SynthVoice"
                                                     },
                                                     new InstrumentInfo(55, "打击乐器")
                                                     {
                                                         AlternateName1 = "OrchestraHit",
                                                         AlternateName2 = "OrchestraHit"
                                                     },
                                                     new InstrumentInfo(56, "Bb调高音小号")
                                                     {
                                                         AlternateName1 = "PiccoloTrumpetinBb",
                                                         AlternateName2 = "brass.trumpet.piccolo"
                                                     },
                                                     new InstrumentInfo(57, "长号")
                                                     {
                                                         AlternateName1 = "Trombone",
                                                         AlternateName2 = "brass.trombone.tenor"
                                                     },
                                                     new InstrumentInfo(58, "大号")
                                                     {
                                                         AlternateName1 = "Tuba",
                                                         AlternateName2 = "brass.tuba"
                                                     },
                                                     new InstrumentInfo(59, "Bb调低音小号")
                                                     {
                                                         AlternateName1 = "BassTrumpetinBb",
                                                         AlternateName2 = "brass.trumpet.bass"
                                                     },
                                                     new InstrumentInfo(60, "F调圆号")
                                                     {
                                                         AlternateName1 = "HorninF",
                                                         AlternateName2 = "brass.french-horn"
                                                     },
                                                     new InstrumentInfo(61, "铜管乐器")
                                                     {
                                                         AlternateName1 = "Brass",
                                                         AlternateName2 = "Brass"
                                                     },
                                                     new InstrumentInfo(62, "合成铜管")
                                                     {
                                                         AlternateName1 = "SynthBrass",
                                                         AlternateName2 = "SynthBrass1"
                                                     },
                                                     new InstrumentInfo(63, "合成铜管")
                                                     {
                                                         AlternateName1 = "SynthBrass",
                                                         AlternateName2 = "SynthBrass2"
                                                     },
                                                     new InstrumentInfo(64, "高音萨克斯")
                                                     {
                                                         AlternateName1 = "SopranoSaxophone",
                                                         AlternateName2 = "wind.reed.saxophone.soprano"
                                                     },
                                                     new InstrumentInfo(65, "中音萨克斯")
                                                     {
                                                         AlternateName1 = "AltoSaxophone",
                                                         AlternateName2 = "wind.reed.saxophone.alto"
                                                     },
                                                     new InstrumentInfo(66, "次中音萨克斯")
                                                     {
                                                         AlternateName1 = "TenorSaxophone",
                                                         AlternateName2 = "wind.reed.saxophone.tenor"
                                                     },
                                                     new InstrumentInfo(67, "上低音萨克斯")
                                                     {
                                                         AlternateName1 = "BaritoneSaxophone",
                                                         AlternateName2 = "wind.reed.saxophone.baritone"
                                                     },
                                                     new InstrumentInfo(68, "双簧管")
                                                     {
                                                         AlternateName1 = "Oboe",
                                                         AlternateName2 = "wind.reed.oboe"
                                                     },
                                                     new InstrumentInfo(69, "英国管")
                                                     {
                                                         AlternateName1 = "EnglishHorn",
                                                         AlternateName2 = "wind.reed.english-horn"
                                                     },
                                                     new InstrumentInfo(70, "大管")
                                                     {
                                                         AlternateName1 = "Bassoon",
                                                         AlternateName2 = "wind.reed.bassoon"
                                                     },
                                                     new InstrumentInfo(71, "Bb调单簧管")
                                                     {
                                                         AlternateName1 = "ClarinetinBb",
                                                         AlternateName2 = "wind.reed.clarinet"
                                                     },
                                                     new InstrumentInfo(72, "短笛")
                                                     {
                                                         AlternateName1 = "Piccolo",
                                                         AlternateName2 = "wind.flutes.flute.piccolo"
                                                     },
                                                     new InstrumentInfo(73, "长笛")
                                                     {
                                                         AlternateName1 = "Flute",
                                                         AlternateName2 = "wind.flutes.flute"
                                                     },
                                                     new InstrumentInfo(74, "高音竖笛")
                                                     {
                                                         AlternateName1 = "SopranoRecorder",
                                                         AlternateName2 = "SopranoRecorder"
                                                     },
                                                     new InstrumentInfo(75, "排萧")
                                                     {
                                                         AlternateName1 = "Panpipes",
                                                         AlternateName2 = "wind.flutes.panpipes"
                                                     },
                                                     new InstrumentInfo(77, "日本尺八")
                                                     {
                                                         AlternateName1 = "Shakuhachi",
                                                         AlternateName2 = "wind.flutes.shakuhachi"
                                                     },
                                                     new InstrumentInfo(80, "合成主音1（方波")
                                                     {
                                                         AlternateName1 = "Lead1(Square",
                                                         AlternateName2 = "synth.tone.square"
                                                     },
                                                     new InstrumentInfo(81, "合成主音2（锯齿波")
                                                     {
                                                         AlternateName1 = "Lead2(Sawtooth",
                                                         AlternateName2 = "Lead2"
                                                     },
                                                     new InstrumentInfo(82, "合成主音3（汽笛风琴")
                                                     {
                                                         AlternateName1 = "Lead3(Calliope",
                                                         AlternateName2 = "wind.flutes.calliope"
                                                     },
                                                     new InstrumentInfo(83, "合成主音4（吹管")
                                                     {
                                                         AlternateName1 = "Lead4(Chiff",
                                                         AlternateName2 = "pluck.synth.chiff"
                                                     },
                                                     new InstrumentInfo(84, "合成主音5（吉他")
                                                     {
                                                         AlternateName1 = "Lead5(Charang",
                                                         AlternateName2 = "pluck.synth.charang"
                                                     },
                                                     new InstrumentInfo(85, "合成主音（声部")
                                                     {
                                                         AlternateName1 = "Lead6(Voice",
                                                         AlternateName2 = "voice.oo"
                                                     },
                                                     new InstrumentInfo(86, "合成主音7（五度锯齿波")
                                                     {
                                                         AlternateName1 = "Lead7(Fifths",
                                                         AlternateName2 = "synth.group.fifths"
                                                     },
                                                     new InstrumentInfo(87, "合成主音8（贝司加主音")
                                                     {
                                                         AlternateName1 = "Lead8(Bass+Lead",
                                                         AlternateName2 = "pluck.bass.synth.lead"
                                                     },
                                                     new InstrumentInfo(88, "合成柔音1（幻想/新时代")
                                                     {
                                                         AlternateName1 = "Pad1(NewAge",
                                                         AlternateName2 = "Pad1"
                                                     },
                                                     new InstrumentInfo(89, "合成柔音2（温暖")
                                                     {
                                                         AlternateName1 = "Pad2(Warm",
                                                         AlternateName2 = "Pad2"
                                                     },
                                                     new InstrumentInfo(90, "合成柔音3（八度复音合成")
                                                     {
                                                         AlternateName1 = "Pad3(Polysynth",
                                                         AlternateName2 = "synth.pad.polysynth"
                                                     },
                                                     new InstrumentInfo(91, "合成柔音4（太空合唱")
                                                     {
                                                         AlternateName1 = "Pad4(Choir",
                                                         AlternateName2 = "synth.pad.choir"
                                                     },
                                                     new InstrumentInfo(92, "合成柔音5（弓奏玻璃杯")
                                                     {
                                                         AlternateName1 = "Pad5(Bowed",
                                                         AlternateName2 = "synth.pad.bowed"
                                                     },
                                                     new InstrumentInfo(93, "合成柔音6（金属")
                                                     {
                                                         AlternateName1 = "Pad6(Metallic",
                                                         AlternateName2 = "Pad6"
                                                     },
                                                     new InstrumentInfo(94, "合成柔音7（光环")
                                                     {
                                                         AlternateName1 = "Pad7(Halo",
                                                         AlternateName2 = "synth.pad.halo"
                                                     },
                                                     new InstrumentInfo(95, "合成柔音8（横扫")
                                                     {
                                                         AlternateName1 = "Pad8(Sweep",
                                                         AlternateName2 = "synth.pad.sweep"
                                                     },
                                                     new InstrumentInfo(96, "合成效果1（雨")
                                                     {
                                                         AlternateName1 = "FX1(Rain",
                                                         AlternateName2 = "synth.effects.rain"
                                                     },
                                                     new InstrumentInfo(97, "合成效果2（音轨")
                                                     {
                                                         AlternateName1 = "FX2(Soundtrack",
                                                         AlternateName2 = "synth.effects.soundtrack"
                                                     },
                                                     new InstrumentInfo(98, "合成效果3（水晶")
                                                     {
                                                         AlternateName1 = "FX3(Crystal",
                                                         AlternateName2 = "synth.effects.crystal"
                                                     },
                                                     new InstrumentInfo(99, "合成效果4（大气")
                                                     {
                                                         AlternateName1 = "FX4(Atmosphere",
                                                         AlternateName2 = "synth.effects.atmosphere"
                                                     },
                                                     new InstrumentInfo(100, "合成效果5（高亮")
                                                     {
                                                         AlternateName1 = "FX5(Brightness",
                                                         AlternateName2 = "synth.effects.brightness"
                                                     },
                                                     new InstrumentInfo(101, "合成效果6（小妖")
                                                     {
                                                         AlternateName1 = "FX6(Goblins",
                                                         AlternateName2 = "synth.effects.goblins"
                                                     },
                                                     new InstrumentInfo(102, "合成效果7（回声")
                                                     {
                                                         AlternateName1 = "FX7(Echoes",
                                                         AlternateName2 = "synth.effects.echoes"
                                                     },
                                                     new InstrumentInfo(103, "合成效果8（科幻")
                                                     {
                                                         AlternateName1 = "FX8(Sci-fi",
                                                         AlternateName2 = "synth.effects.sci-fi"
                                                     },
                                                     new InstrumentInfo(104, "锡塔尔琴")
                                                     {
                                                         AlternateName1 = "Sitar",
                                                         AlternateName2 = "pluck.sitar"
                                                     },
                                                     new InstrumentInfo(105, "班卓")
                                                     {
                                                         AlternateName1 = "Banjo",
                                                         AlternateName2 = "pluck.banjo"
                                                     },
                                                     new InstrumentInfo(106, "三昧线")
                                                     {
                                                         AlternateName1 = "Shamisen",
                                                         AlternateName2 = "pluck.shamisen"
                                                     },
                                                     new InstrumentInfo(109, "风笛")
                                                     {
                                                         AlternateName1 = "Bagpipes",
                                                         AlternateName2 = "Bagpipes"
                                                     },
                                                     new InstrumentInfo(111, "唢呐")
                                                     {
                                                         AlternateName1 = "Shanai",
                                                         AlternateName2 = "wind.reed.shenai"
                                                     },
                                                     new InstrumentInfo(112, "铃铛")
                                                     {
                                                         AlternateName1 = "TinkleBells",
                                                         AlternateName2 = "metal.bells.tinklebell"
                                                     },
                                                     new InstrumentInfo(113, "恰恰铃")
                                                     {
                                                         AlternateName1 = "Agogos",
                                                         AlternateName2 = "Agogos"
                                                     },
                                                     new InstrumentInfo(114, "钢鼓")
                                                     {
                                                         AlternateName1 = "SteelDrums",
                                                         AlternateName2 = "metal.steel-drums"
                                                     },
                                                     new InstrumentInfo(115, "木鱼")
                                                     {
                                                         AlternateName1 = "TempleBlocks",
                                                         AlternateName2 = "Percussion"
                                                     },
                                                     new InstrumentInfo(116, "太鼓")
                                                     {
                                                         AlternateName1 = "TaikoDrum",
                                                         AlternateName2 = "TaikoDrum"
                                                     },
                                                     new InstrumentInfo(117, "嗵鼓")
                                                     {
                                                         AlternateName1 = "MelodicToms",
                                                         AlternateName2 = "MelodicToms"
                                                     },
                                                     new InstrumentInfo(118, "合成鼓")
                                                     {
                                                         AlternateName1 = "SynthDrums",
                                                         AlternateName2 = "SynthDrums"
                                                     },
                                                     new InstrumentInfo(119, "镲波形反转")
                                                     {
                                                         AlternateName1 = "ReverseCymbals",
                                                         AlternateName2 = "metal.cymbal.reverse"
                                                     },
                                                     new InstrumentInfo(121, "呼吸声")
                                                     {
                                                         AlternateName1 = "BreathNoise",
                                                         AlternateName2 = "effect.breath"
                                                     },
                                                     new InstrumentInfo(122, "海浪声")
                                                     {
                                                         AlternateName1 = "Seashore",
                                                         AlternateName2 = "effect.seashore"
                                                     },
                                                     new InstrumentInfo(123, "鸟鸣")
                                                     {
                                                         AlternateName1 = "Birdsong",
                                                         AlternateName2 = "Birdsong"
                                                     },
                                                     new InstrumentInfo(124, "电话铃声")
                                                     {
                                                         AlternateName1 = "Telephone",
                                                         AlternateName2 = "effect.telephone-ring"
                                                     },
                                                     new InstrumentInfo(125, "直升机")
                                                     {
                                                         AlternateName1 = "Helicopter",
                                                         AlternateName2 = "effect.helicopter"
                                                     },
                                                     new InstrumentInfo(126, "掌声")
                                                     {
                                                         AlternateName1 = "Applause",
                                                         AlternateName2 = "effect.applause"
                                                     },
                                                     new InstrumentInfo(127, "枪声")
                                                     {
                                                         AlternateName1 = "Gunshot",
                                                         AlternateName2 = "effect.gunshot"
                                                     }
                                                 });
    }
}

/*
 * Builds, once per process, the list of sound fonts and their numbered instruments that the rest
 * of the player reads through SoundFontList. The static constructor looks for
 * SoundFontLibrary.json in three folders in turn and deserializes the first one it finds. When no
 * file is found, or when any step throws, it falls back to the hard-coded list from
 * GetDefSoundFontLibrary. The property has no setter, so that first result stays for the whole
 * process. SaveToJson writes the current list out, and a file saved into one of the probed folders
 * is what the next process start loads in place of the defaults.
 */
namespace Music.Audio2.SoundPlay
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using BaseExtensions;
    using Music.AudioBase;
    using Music.Exceptions;
    using Newtonsoft.Json;

    /// <summary>
    /// 音色库
    /// </summary>
    public static class SoundFontLibrary
    {
        /// <summary>
        /// The runtime runs this once, before SoundFontList or SaveToJson is first used, so every
        /// caller sees the list already filled. A get-only auto-property can only be assigned here,
        /// which is why every branch below, the catch included, ends by assigning it. If
        /// GetDefSoundFontLibrary itself threw inside the catch, the exception would leave the
        /// constructor, and the runtime would then report a TypeInitializationException on every
        /// later use of this class.
        /// </summary>
        static SoundFontLibrary()
        {
                // The try spans the whole lookup and read, so a malformed file, a denied folder or
                // a deserialization error all end in the same built-in list rather than an
                // exception for the caller; the cause is neither kept nor reported.
                try
                {
                    // First choice is the file in the application's base folder;
                    // AppDomain.CurrentDomain.BaseDirectory does not change with the current
                    // working directory, so the result does not depend on where the program was
                    // launched from.
                    var jsonFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SoundFontLibrary.json");
                    // File.Exists returns false instead of throwing when the path is missing,
                    // unreadable or invalid, so each probe simply moves on to the next candidate.
                    if (!File.Exists(jsonFile))
                    {
                        // Second choice is the Sound subfolder, the same folder in which the
                        // default list below expects its .sf2 files.
                        jsonFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sound", "SoundFontLibrary.json");
                        // Only reached when the base-folder file is absent, so a file there wins
                        // even if another copy sits in Sound.
                        if(!File.Exists(jsonFile))
                        {
                            // Last choice is a named subfolder of the Personal special folder (the
                            // user's Documents folder on Windows). This path is taken without a
                            // check here; the File.Exists below decides whether it is used.
                            jsonFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "示例音乐软件工作室", "SoundFontLibrary.json");
                        }
                    }

                    // At this point jsonFile holds whichever earlier candidate matched, or the
                    // Personal-folder path when neither did, so this single test covers all three
                    // places.
                    if (File.Exists(jsonFile))
                    {
                        // The whole file is read as text and handed to Json.NET, and its result
                        // replaces the defaults entirely: sound fonts missing from the file are
                        // not merged in from GetDefSoundFontLibrary. The text must be a JSON array
                        // that Json.NET can map onto SoundFontInfo objects; anything it rejects
                        // lands in the catch below.
                        SoundFontList = JsonConvert.DeserializeObject<IReadOnlyList<SoundFontInfo>>(File.ReadAllText(jsonFile));
                    }
                    else
                    {
                        // No file in any of the three places, so the built-in list is used, whose
                        // .sf2 paths all point into the base folder's Sound directory.
                        SoundFontList = GetDefSoundFontLibrary();
                    }
                }
                catch
                {
                    // Reached for any exception from path building, file reading or
                    // deserialization, so a damaged or unreadable file still leaves the program
                    // with the built-in list.
                    SoundFontList = GetDefSoundFontLibrary();
                }

        }

        /// <summary>
        /// 获取音色库
        /// </summary>
        public static IReadOnlyList<SoundFontInfo> SoundFontList { get; }

        /// <summary>
        /// Builds a new list on every call, holding six sound fonts in a fixed order; each entry
        /// pairs a display name and a .sf2 path under BaseDirectory\Sound with its numbered
        /// instruments. The paths are only combined, never checked, so a missing .sf2 file goes
        /// unnoticed here. Instrument numbers are unique within each sound font but not always
        /// consecutive, so a number is not always its position in the instrument sequence, and a
        /// lookup should match on the number.
        /// </summary>
        private static IReadOnlyList<SoundFontInfo> GetDefSoundFontLibrary()
        {
            // A List<SoundFontInfo> is handed out through the IReadOnlyList interface, so callers
            // of SoundFontList get no Add or Remove without a cast. The first entry has 128
            // instruments numbered 0 to 127 with no gaps, in the General MIDI program order. Its
            // display names repeat (单簧管 at 7 and 71, 小提琴 at 40 and 110), so the number, not the
            // name, tells its entries apart.
            var sfList = new List<SoundFontInfo>();

            //默认的音色库
            sfList.Add(new SoundFontInfo("默认音色库Arachno", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Sound\Arachno.sf2"),
                new InstrumentInfo(0, "大钢琴"), new InstrumentInfo(1, "亮钢琴"), new InstrumentInfo(2, "摇滚钢琴"), new InstrumentInfo(3, "喇叭音乐"),
                new InstrumentInfo(4, "电钢琴"), new InstrumentInfo(5, "水晶钢琴"), new InstrumentInfo(6, "大键琴"), new InstrumentInfo(7, "单簧管"),
                new InstrumentInfo(8, "塞莱斯塔"), new InstrumentInfo(9, "钟琴"), new InstrumentInfo(10, "音乐盒"), new InstrumentInfo(11, "颤音器"),
                new InstrumentInfo(12, "马林巴"), new InstrumentInfo(13, "木琴"), new InstrumentInfo(14, "管钟"), new InstrumentInfo(15, "扬琴（Santur）"),
                new InstrumentInfo(16, "拉杆风琴"), new InstrumentInfo(17, "打击乐器"), new InstrumentInfo(18, "摇滚风琴"), new InstrumentInfo(19, "教堂风琴"),
                new InstrumentInfo(20, "芦苇风琴"), new InstrumentInfo(21, "手风琴"), new InstrumentInfo(22, "口琴"), new InstrumentInfo(23, "班多钮"),
                new InstrumentInfo(24, "尼龙吉他"), new InstrumentInfo(25, "钢弦吉他"), new InstrumentInfo(26, "爵士吉他"), new InstrumentInfo(27, "干净的吉他"),
                new InstrumentInfo(28, "静音吉他"), new InstrumentInfo(29, "超速吉他"), new InstrumentInfo(30, "失真吉他"), new InstrumentInfo(31, "吉他谐波"),
                new InstrumentInfo(32, "低音"), new InstrumentInfo(33, "手指低音"), new InstrumentInfo(34, "低音提琴"), new InstrumentInfo(35, "无品低音"),
                new InstrumentInfo(36, "巴掌低音1"), new InstrumentInfo(37, "巴掌低音2"), new InstrumentInfo(38, "合成低音1"), new InstrumentInfo(39, "合成低音2"), new InstrumentInfo(40, "小提琴"),
                new InstrumentInfo(41, "中提琴"), new InstrumentInfo(42, "大提琴"), new InstrumentInfo(43, "低音提琴"), new InstrumentInfo(44, "颤音琴弦"), new InstrumentInfo(45, "Pizzicato琴弦"),
                new InstrumentInfo(46, "管弦乐竖琴"), new InstrumentInfo(47, "定巴尼"), new InstrumentInfo(48, "弦乐合奏1"), new InstrumentInfo(49, "弦乐合奏2"), new InstrumentInfo(50, "合成弦1"),
                new InstrumentInfo(51, "合成弦2"), new InstrumentInfo(52, "合唱团"), new InstrumentInfo(53, "声音哦"), new InstrumentInfo(54, "合成音色"), new InstrumentInfo(55, "交响乐团"),
                new InstrumentInfo(56, "喇叭"), new InstrumentInfo(57, "长号"), new InstrumentInfo(58, "图巴"), new InstrumentInfo(59, "静音小号"), new InstrumentInfo(60, "法国圆号"),
                new InstrumentInfo(61, "黄铜节"), new InstrumentInfo(62, "合成器黄铜1"), new InstrumentInfo(63, "合成器黄铜2"), new InstrumentInfo(64, "高音萨克斯"), new InstrumentInfo(65, "中音萨克斯"),
                new InstrumentInfo(66, "中音萨克斯"), new InstrumentInfo(67, "男中音萨克斯"), new InstrumentInfo(68, "双簧管"), new InstrumentInfo(69, "英式号角"), new InstrumentInfo(70, "巴松管"),
                new InstrumentInfo(71, "单簧管"), new InstrumentInfo(72, "短笛"), new InstrumentInfo(73, "长笛"), new InstrumentInfo(74, "录音机"), new InstrumentInfo(75, "排箫"), new InstrumentInfo(76, "吹瓶"),
                new InstrumentInfo(77, "尺八"), new InstrumentInfo(78, "哨"), new InstrumentInfo(79, "陶笛"), new InstrumentInfo(80, "方波"), new InstrumentInfo(81, "锯波"), new InstrumentInfo(82, "合成汽笛风琴"),
                new InstrumentInfo(83, "合成吹管"), new InstrumentInfo(84, "查朗"), new InstrumentInfo(85, "独奏"), new InstrumentInfo(86, "第五波"), new InstrumentInfo(87, "低音和铅"), new InstrumentInfo(88, "幻想曲（新时代）"),
                new InstrumentInfo(89, "保暖垫"), new InstrumentInfo(90, "聚合成器"), new InstrumentInfo(91, "太空之声"), new InstrumentInfo(92, "弓形玻璃"), new InstrumentInfo(93, "金属垫"), new InstrumentInfo(94, "光晕垫"),
                new InstrumentInfo(95, "扫垫"), new InstrumentInfo(96, "冰雨"), new InstrumentInfo(97, "音轨"), new InstrumentInfo(98, "水晶"), new InstrumentInfo(99, "大气层"), new InstrumentInfo(100, "亮度"),
                new InstrumentInfo(101, "小妖精"), new InstrumentInfo(102, "回音滴"), new InstrumentInfo(103, "明星主题"), new InstrumentInfo(104, "西塔尔"), new InstrumentInfo(105, "班卓"), new InstrumentInfo(106, "三味线"),
                new InstrumentInfo(107, "江东"), new InstrumentInfo(108, "卡林巴"), new InstrumentInfo(109, "袋管"), new InstrumentInfo(110, "小提琴"), new InstrumentInfo(111, "山奈"), new InstrumentInfo(112, "叮当铃"),
                new InstrumentInfo(113, "阿戈戈"), new InstrumentInfo(114, "钢铁鼓"), new InstrumentInfo(115, "木块"), new InstrumentInfo(116, "太鼓"), new InstrumentInfo(117, "旋律汤姆"), new InstrumentInfo(118, "合成鼓"),
                new InstrumentInfo(119, "反Cy"), new InstrumentInfo(120, "吉他烦恼噪音"), new InstrumentInfo(121, "呼吸声"), new InstrumentInfo(122, "海边"), new InstrumentInfo(123, "鸟鸣叫"), new InstrumentInfo(124, "电话"),
                new InstrumentInfo(125, "直升机"), new InstrumentInfo(126, "掌声"), new InstrumentInfo(127, "开枪")));

            // Numbered 0 to 127 with no gaps, like the first entry, so every number that has a
            // name there also has one here; in this entry the names are English.
            sfList.Add(new SoundFontInfo("MuseScore默认音色库", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Sound\MuseScore_General.sf2"),
new InstrumentInfo(0, "Grand Piano"),
new InstrumentInfo(1, "Bright Grand Piano"),
new InstrumentInfo(2, "Electric Grand"),
new InstrumentInfo(3, "Honky-Tonk Piano"),
new InstrumentInfo(4, "Tine Electric Piano"),
new InstrumentInfo(5, "FM Electric Piano"),
new InstrumentInfo(6, "Harpsichord"),
new InstrumentInfo(7, "Clavinet"),
new InstrumentInfo(8, "Celesta"),
new InstrumentInfo(9, "Glockenspiel"),
new InstrumentInfo(10, "Music Box"),
new InstrumentInfo(11, "Vibraphone"),
new InstrumentInfo(12, "Marimba"),
new InstrumentInfo(13, "Xylophone"),
new InstrumentInfo(14, "Tubular Bells"),
new InstrumentInfo(15, "Dulcimer"),
new InstrumentInfo(16, "Drawbar Organ"),
new InstrumentInfo(17, "Percussive Organ"),
new InstrumentInfo(18, "Rock Organ"),
new InstrumentInfo(19, "Church Organ"),
new InstrumentInfo(20, "Reed Organ"),
new InstrumentInfo(21, "Accordion"),
new InstrumentInfo(22, "Harmonica"),
new InstrumentInfo(23, "Bandoneon"),
new InstrumentInfo(24, "Nylon String Guitar"),
new InstrumentInfo(25, "Steel String Guitar"),
new InstrumentInfo(26, "Jazz Guitar"),
new InstrumentInfo(27, "Clean Guitar"),
new InstrumentInfo(28, "Palm Muted Guitar"),
new InstrumentInfo(29, "Overdrive Guitar"),
new InstrumentInfo(30, "Distortion Guitar"),
new InstrumentInfo(31, "Guitar Harmonics"),
new InstrumentInfo(32, "Acoustic Bass"),
new InstrumentInfo(33, "Fingered Bass"),
new InstrumentInfo(34, "Picked Bass"),
new InstrumentInfo(35, "Fretless Bass"),
new InstrumentInfo(36, "Slap Bass"),
new InstrumentInfo(37, "Pop Bass"),
new InstrumentInfo(38, "Synth Bass 1"),
new InstrumentInfo(39, "Synth Bass 2"),
new InstrumentInfo(40, "Violin"),
new InstrumentInfo(41, "Viola"),
new InstrumentInfo(42, "Cello"),
new InstrumentInfo(43, "Contrabass"),
new InstrumentInfo(44, "Strings Tremolo"),
new InstrumentInfo(45, "Strings Pizzicato"),
new InstrumentInfo(46, "Harp"),
new InstrumentInfo(47, "Timpani"),
new InstrumentInfo(48, "Strings Fast"),
new InstrumentInfo(49, "Strings Slow"),
new InstrumentInfo(50, "Synth Strings 1"),
new InstrumentInfo(51, "Synth Strings 2"),
new InstrumentInfo(52, "Choir Aahs"),
new InstrumentInfo(53, "Voice Oohs"),
new InstrumentInfo(54, "Synth Voice"),
new InstrumentInfo(55, "Orchestra Hit"),
new InstrumentInfo(56, "Trumpet"),
new InstrumentInfo(57, "Trombone"),
new InstrumentInfo(58, "Tuba"),
new InstrumentInfo(59, "Harmon Mute Trumpet"),
new InstrumentInfo(60, "French Horns"),
new InstrumentInfo(61, "Brass Section"),
new InstrumentInfo(62, "Synth Brass 1"),
new InstrumentInfo(63, "Synth Brass 2"),
new InstrumentInfo(64, "Soprano Sax"),
new InstrumentInfo(65, "Alto Sax"),
new InstrumentInfo(66, "Tenor Sax"),
new InstrumentInfo(67, "Baritone Sax"),
new InstrumentInfo(68, "Oboe"),
new InstrumentInfo(69, "English Horn"),
new InstrumentInfo(70, "Bassoon"),
new InstrumentInfo(71, "Clarinet"),
new InstrumentInfo(72, "Piccolo"),
new InstrumentInfo(73, "Flute"),
new InstrumentInfo(74, "Recorder"),
new InstrumentInfo(75, "Pan Flute"),
new InstrumentInfo(76, "Bottle Chiff"),
new InstrumentInfo(77, "Shakuhachi"),
new InstrumentInfo(78, "Whistle"),
new InstrumentInfo(79, "Ocarina"),
new InstrumentInfo(80, "Square Lead"),
new InstrumentInfo(81, "Saw Lead"),
new InstrumentInfo(82, "Calliope Lead"),
new InstrumentInfo(83, "Chiffer Lead"),
new InstrumentInfo(84, "Charang"),
new InstrumentInfo(85, "Solo Vox"),
new InstrumentInfo(86, "5th Saw Wave"),
new InstrumentInfo(87, "Bass & Lead"),
new InstrumentInfo(88, "Fantasia"),
new InstrumentInfo(89, "Warm Pad"),
new InstrumentInfo(90, "Polysynth"),
new InstrumentInfo(91, "Space Voice"),
new InstrumentInfo(92, "Bowed Glass"),
new InstrumentInfo(93, "Metal Pad"),
new InstrumentInfo(94, "Halo Pad"),
new InstrumentInfo(95, "Sweep Pad"),
new InstrumentInfo(96, "Ice Rain"),
new InstrumentInfo(97, "Soundtrack"),
new InstrumentInfo(98, "Crystal"),
new InstrumentInfo(99, "Atmosphere"),
new InstrumentInfo(100, "Brightness"),
new InstrumentInfo(101, "Goblin"),
new InstrumentInfo(102, "Echo Drops"),
new InstrumentInfo(103, "Star Theme"),
new InstrumentInfo(104, "Sitar"),
new InstrumentInfo(105, "Banjo"),
new InstrumentInfo(106, "Shamisen"),
new InstrumentInfo(107, "Koto"),
new InstrumentInfo(108, "Kalimba"),
new InstrumentInfo(109, "Bagpipe"),
new InstrumentInfo(110, "Fiddle"),
new InstrumentInfo(111, "Shenai"),
new InstrumentInfo(112, "Tinker Bell"),
new InstrumentInfo(113, "Agogo"),
new InstrumentInfo(114, "Steel Drums"),
new InstrumentInfo(115, "Woodblock"),
new InstrumentInfo(116, "Taiko Drum"),
new InstrumentInfo(117, "Melodic Tom"),
new InstrumentInfo(118, "Synth Drum"),
new InstrumentInfo(119, "Reverse Cymbal"),
new InstrumentInfo(120, "Fret Noise"),
new InstrumentInfo(121, "Breath Noise"),
new InstrumentInfo(122, "Sea Shore"),
new InstrumentInfo(123, "Bird Tweet"),
new InstrumentInfo(124, "Telephone"),
new InstrumentInfo(125, "Helicopter"),
new InstrumentInfo(126, "Applause"),
new InstrumentInfo(127, "Gun Shot")));


            // Piano variants only: 24 instruments numbered 0 to 23 without gaps, where 13 to 23
            // carry a No Res suffix on names like the earlier ones. A number above 23 has no
            // instrument in this sound font.
            sfList.Add(new SoundFontInfo("Sal-Stein-Uprights-Sforzando", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Sound\Sal-Stein-Uprights-Sforzando-V4.0.sf2"),
        new InstrumentInfo(0, "雅马哈C5大钢琴"),
        new InstrumentInfo(1, "动态雅马哈C5"),
        new InstrumentInfo(2, "黑暗大钢琴"),
        new InstrumentInfo(3, "醇厚的大钢琴"),
        new InstrumentInfo(4, "光明大钢琴"),
        new InstrumentInfo(5, "非常光辉大钢琴"),
        new InstrumentInfo(6, "经典施坦威"),
        new InstrumentInfo(7, "施坦威工作室"),
        new InstrumentInfo(8, "施坦威"),
        new InstrumentInfo(9, "立式钢琴"),
        new InstrumentInfo(10, "立式明亮钢琴"),
        new InstrumentInfo(11, "时髦的唐克"),
        new InstrumentInfo(12, "谐振"),
        new InstrumentInfo(13, "雅马哈C5 No Res"),
        new InstrumentInfo(14, "动态无 No Res"),
        new InstrumentInfo(15, "暗黑 No Res"),
        new InstrumentInfo(16, "醇厚的大钢琴 No Res"),
        new InstrumentInfo(17, "明亮 No Res"),
        new InstrumentInfo(18, "光明大钢琴 No Res"),
        new InstrumentInfo(19, "经典施坦威 No Res"),
        new InstrumentInfo(20, "施坦威工作室 No Res"),
        new InstrumentInfo(21, "施坦威 No Res"),
        new InstrumentInfo(22, "立式钢琴 No Res"),
        new InstrumentInfo(23, "立式明亮钢琴 No Res")));

            // Numbered up to 127, but 22 is absent, so the entry holds 127 instruments. The item
            // after 21 (Accordion) is 23 (Bandoneon), and from there each number sits one ahead of
            // its position: for example, number 127 is at position 126.
            sfList.Add(new SoundFontInfo("天堂之音", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Sound\Timbres Of Heaven GM_GS_XG_SFX V 3.4 Final.sf2"),
        new InstrumentInfo(0, "Concert Grand"),
        new InstrumentInfo(1, "Bright Grand"),
        new InstrumentInfo(2, "Electric Grand"),
        new InstrumentInfo(3, "Honky Tonk"),
        new InstrumentInfo(4, "Don's Rhodes MKV EP"),
        new InstrumentInfo(5, "Chorused Rhodes EP"),
        new InstrumentInfo(6, "Don's Harpsichord"),
        new InstrumentInfo(7, "Don's Clavinet"),
        new InstrumentInfo(8, "Don's Celesta"),
        new InstrumentInfo(9, "Glockenspiel"),
        new InstrumentInfo(10, "Music Box"),
        new InstrumentInfo(11, "Vibraphone"),
        new InstrumentInfo(12, "Marimba"),
        new InstrumentInfo(13, "Xylophone"),
        new InstrumentInfo(14, "Tubular Bells"),
        new InstrumentInfo(15, "Dulcimer (Santur)"),
        new InstrumentInfo(16, "Wave Organ"),
        new InstrumentInfo(17, "Perc. Organ Chopper"),
        new InstrumentInfo(18, "Rock Organ"),
        new InstrumentInfo(19, "Church Organ"),
        new InstrumentInfo(20, "Reed Organ"),
        new InstrumentInfo(21, "Accordion"),
        new InstrumentInfo(23, "Bandoneon"),
        new InstrumentInfo(24, "Solo Nylon Guit"),
        new InstrumentInfo(25, "Steel String Guitar"),
        new InstrumentInfo(26, "Harmony Rocket"),
        new InstrumentInfo(27, "Fender Strat"),
        new InstrumentInfo(28, "Muted Elec. Guitar"),
        new InstrumentInfo(29, "Ult. Overdriven Gt."),
        new InstrumentInfo(30, "Ult. Distortion Gt."),
        new InstrumentInfo(31, "Guitar Harmonics"),
        new InstrumentInfo(32, "Acoustic Bass"),
        new InstrumentInfo(33, "Bass 305"),
        new InstrumentInfo(34, "Don's Picked Bass"),
        new InstrumentInfo(35, "Fretless Bass"),
        new InstrumentInfo(36, "Don's Slap Bass 1"),
        new InstrumentInfo(37, "Don's Slap Bass 2"),
        new InstrumentInfo(38, "Synth Bass 1"),
        new InstrumentInfo(39, "Synth Bass 2"),
        new InstrumentInfo(40, "Don's Solo Violin"),
        new InstrumentInfo(41, "Viola"),
        new InstrumentInfo(42, "Cello"),
        new InstrumentInfo(43, "Contrabass"),
        new InstrumentInfo(44, "Tremolo Strings"),
        new InstrumentInfo(45, "Pizzicato Section"),
        new InstrumentInfo(46, "Clavinova Harp"),
        new InstrumentInfo(47, "Timpani"),
        new InstrumentInfo(48, "Don's Strings"),
        new InstrumentInfo(49, "Slow Strings"),
        new InstrumentInfo(50, "Synth Strings 1"),
        new InstrumentInfo(51, "Synth Strings 2"),
        new InstrumentInfo(52, "Choir Aahs"),
        new InstrumentInfo(53, "Voice Oohs"),
        new InstrumentInfo(54, "Synth Voice"),
        new InstrumentInfo(55, "Orchestra Hit"),
        new InstrumentInfo(56, "Trumpet"),
        new InstrumentInfo(57, "Roly's Trombone"),
        new InstrumentInfo(58, "Don's Tuba"),
        new InstrumentInfo(59, "Don's Muted Trumpet"),
        new InstrumentInfo(60, "French Horns"),
        new InstrumentInfo(61, "Brass Section"),
        new InstrumentInfo(62, "Don's Synth Brass 1"),
        new InstrumentInfo(63, "Synth Brass 2"),
        new InstrumentInfo(64, "Soprano Sax"),
        new InstrumentInfo(65, "Alto Sax"),
        new InstrumentInfo(66, "Tenor sax"),
        new InstrumentInfo(67, "Baritone Sax"),
        new InstrumentInfo(68, "Don's Oboe"),
        new InstrumentInfo(69, "English Horn"),
        new InstrumentInfo(70, "Bassoon"),
        new InstrumentInfo(71, "Clarinet"),
        new InstrumentInfo(72, "Piccolo"),
        new InstrumentInfo(73, "Flute V2"),
        new InstrumentInfo(74, "Recorder"),
        new InstrumentInfo(75, "Pan Flute"),
        new InstrumentInfo(76, "Bottle Chiff"),
        new InstrumentInfo(77, "Don's Shakuhachi"),
        new InstrumentInfo(78, "Whistle"),
        new InstrumentInfo(79, "Ocarina (Breathy)"),
        new InstrumentInfo(80, "Square Lead"),
        new InstrumentInfo(81, "Saw Wave"),
        new InstrumentInfo(82, "Synth Calliope"),
        new InstrumentInfo(83, "Don's Chiffer Lead"),
        new InstrumentInfo(84, "Charang"),
        new InstrumentInfo(85, "Solo Synth Voice"),
        new InstrumentInfo(86, "5th Saw Wave"),
        new InstrumentInfo(87, "Bass & Lead"),
        new InstrumentInfo(88, "Don's Fantasia"),
        new InstrumentInfo(89, "Warm Strings"),
        new InstrumentInfo(90, "Poly Synth"),
        new InstrumentInfo(91, "Space Voice"),
        new InstrumentInfo(92, "Bowed Glass"),
        new InstrumentInfo(93, "Metal Pad"),
        new InstrumentInfo(94, "Halo pad"),
        new InstrumentInfo(95, "Sweep Pad"),
        new InstrumentInfo(96, "Don's Ice Rain"),
        new InstrumentInfo(97, "Soundtrack"),
        new InstrumentInfo(98, "Crystal"),
        new InstrumentInfo(99, "Atmosphere"),
        new InstrumentInfo(100, "Brightness"),
        new InstrumentInfo(101, "Goblin (Sci-Fi)"),
        new InstrumentInfo(102, "Echo Drops"),
        new InstrumentInfo(103, "Don's Star Theme"),
        new InstrumentInfo(104, "Sitar"),
        new InstrumentInfo(105, "Don's Banjo"),
        new InstrumentInfo(106, "Shamisen"),
        new InstrumentInfo(107, "Koto"),
        new InstrumentInfo(108, "Kalimba"),
        new InstrumentInfo(109, "Bagpipes"),
        new InstrumentInfo(110, "Don's Fiddle"),
        new InstrumentInfo(111, "Shannai"),
        new InstrumentInfo(112, "Tinkle Bell"),
        new InstrumentInfo(113, "Agogo"),
        new InstrumentInfo(114, "Steel Drums"),
        new InstrumentInfo(115, "Woodblock"),
        new InstrumentInfo(116, "Taiko Drum"),
        new InstrumentInfo(117, "Melodic Tom"),
        new InstrumentInfo(118, "Synth Drum"),
        new InstrumentInfo(119, "Reverse Cymbal"),
        new InstrumentInfo(120, "Guitar String Noise"),
        new InstrumentInfo(121, "Breath Noise"),
        new InstrumentInfo(122, "Sea Shore"),
        new InstrumentInfo(123, "Bird Tweets"),
        new InstrumentInfo(124, "Telephone"),
        new InstrumentInfo(125, "Helicopter"),
        new InstrumentInfo(126, "Don's Applause"),
        new InstrumentInfo(127, "Gun Shot 357 Magnum")));

            // Numbers run from 0 to 88 with gaps at 9, 23, 30, 44, 55, 58, 60, 67 and 71, so this
            // font lists 80 instruments. Tracing the offset: numbers 0 to 8 fill positions 0 to 8,
            // then number 10 (Straight Rhodes) takes position 9, and each later gap widens the
            // distance between number and position.
            sfList.Add(new SoundFontInfo("Nice-Keys-Ultimate", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Sound\Nice-Keys-Ultimate-V2.3.sf2"),
new InstrumentInfo(0, "Yamaha C5 Grand"),
new InstrumentInfo(1, "Dark Grand"),
new InstrumentInfo(2, "Mellow Grand"),
new InstrumentInfo(3, "Bright Grand"),
new InstrumentInfo(4, "Very Bright Grand"),
new InstrumentInfo(5, "Upright Piano"),
new InstrumentInfo(6, "Upright Bright"),
new InstrumentInfo(7, "RESONANCE"),
new InstrumentInfo(8, "Yam C5 No Resonance"),
new InstrumentInfo(10, "Straight Rhodes"),
new InstrumentInfo(11, "Rhodes Bright"),
new InstrumentInfo(12, "Slow, Light,Tremolo"),
new InstrumentInfo(13, "SLT Bright"),
new InstrumentInfo(14, "Slow, Heavy,Tremolo"),
new InstrumentInfo(15, "Fast, Light,Tremolo"),
new InstrumentInfo(16, "Fast, Heavy,Tremolo"),
new InstrumentInfo(17, "HS DX7 Rhodes"),
new InstrumentInfo(18, "Hard FM EP"),
new InstrumentInfo(19, "Harpsichord"),
new InstrumentInfo(20, "Silky Pad"),
new InstrumentInfo(21, "Warm Pad"),
new InstrumentInfo(22, "Full Strings Vel"),
new InstrumentInfo(24, "Fast Strings"),
new InstrumentInfo(25, "Chamber Strings SSO"),
new InstrumentInfo(26, "Full Orchestra"),
new InstrumentInfo(27, "Mono Strings Velo"),
new InstrumentInfo(28, "Pizzicato Strings"),
new InstrumentInfo(29, "Synth Strings"),
new InstrumentInfo(31, "StackStrings"),
new InstrumentInfo(32, "Violin Vel SSO"),
new InstrumentInfo(33, "Cello"),
new InstrumentInfo(34, "Cello SSO"),
new InstrumentInfo(35, "Viola SSO"),
new InstrumentInfo(36, "Bass Strings SSO"),
new InstrumentInfo(37, "Flute+8 Vel SSO"),
new InstrumentInfo(38, "Flute"),
new InstrumentInfo(39, "Piccolo"),
new InstrumentInfo(40, "Tenor Sax"),
new InstrumentInfo(41, "Alto Sax"),
new InstrumentInfo(42, "Trumpet+8 Vel"),
new InstrumentInfo(43, "Trumpet"),
new InstrumentInfo(45, "Trombone"),
new InstrumentInfo(46, "Tuba"),
new InstrumentInfo(47, "Brass"),
new InstrumentInfo(48, "Oboe"),
new InstrumentInfo(49, "Clarinet"),
new InstrumentInfo(50, "Bassoon"),
new InstrumentInfo(51, "Timpani"),
new InstrumentInfo(52, "Pan Flute"),
new InstrumentInfo(53, "Marimba"),
new InstrumentInfo(54, "Fiddle"),
new InstrumentInfo(56, "Banjo 5 String"),
new InstrumentInfo(57, "Mandolin Expression"),
new InstrumentInfo(59, "Bagpipe"),
new InstrumentInfo(61, "Brightness"),
new InstrumentInfo(62, "Atmosphere"),
new InstrumentInfo(63, "Voyager-8"),
new InstrumentInfo(64, "Saw Wave"),
new InstrumentInfo(65, "Moog Pad"),
new InstrumentInfo(66, "Moog 55 Rez"),
new InstrumentInfo(68, "Rotary Org.S"),
new InstrumentInfo(69, "Hammond Org.F"),
new InstrumentInfo(70, "B3 Fast Leslie"),
new InstrumentInfo(72, "Pipe Organ"),
new InstrumentInfo(73, "Grand Plein-jeu"),
new InstrumentInfo(74, "Principaux 8 4"),
new InstrumentInfo(75, "Accordion"),
new InstrumentInfo(76, "Italian Accordion"),
new InstrumentInfo(77, "Steel Guitar Fret"),
new InstrumentInfo(78, "12 String Guitar"),
new InstrumentInfo(79, "Nylon Guitar Fret"),
new InstrumentInfo(80, "Spanish V Slide"),
new InstrumentInfo(81, "Single Coil FX"),
new InstrumentInfo(82, "LP Twin Elec Gtr"),
new InstrumentInfo(83, "Jazz Guitar 1"),
new InstrumentInfo(84, "Overdrive Guitar"),
new InstrumentInfo(85, "Distortion Guitar"),
new InstrumentInfo(86, "Muted Guitar 1"),
new InstrumentInfo(87, "Muted Guitar 2"),
new InstrumentInfo(88, "Muted Acoustic Gtr")));

            // 44 orchestral instruments numbered 0 to 43 without gaps. The order and names are
            // this sound font's own, not the 0 to 127 order of the first entries, so the same
            // number can name a different instrument: 40 is Timpani here but Violin in the
            // MuseScore list.
            sfList.Add(new SoundFontInfo("索纳蒂纳交响乐团", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Sound\Sonatina_Symphonic_Orchestra.sf2"),
                new InstrumentInfo(0, "Steinway Concert Gr"),
                new InstrumentInfo(1, "Concert Harp"),
                new InstrumentInfo(2, "1st Violins Sustain"),
                new InstrumentInfo(3, "1st Violins Pizz."),
                new InstrumentInfo(4, "2nd Violins Sustain"),
                new InstrumentInfo(5, "2nd Violins Pizz."),
                new InstrumentInfo(6, "Viola Section Sustai"),
                new InstrumentInfo(7, "Viola Section Pizz."),
                new InstrumentInfo(8, "Cello Section Sustai"),
                new InstrumentInfo(9, "Cello Section Pizz."),
                new InstrumentInfo(10, "Basses Sustain"),
                new InstrumentInfo(11, "Basses Pizz."),
                new InstrumentInfo(12, "Violin Solo"),
                new InstrumentInfo(13, "Cello Solo"),
                new InstrumentInfo(14, "Flute Solo"),
                new InstrumentInfo(15, "Flute Section"),
                new InstrumentInfo(16, "Oboe Solo"),
                new InstrumentInfo(17, "Oboes Section"),
                new InstrumentInfo(18, "Piccolo Solo"),
                new InstrumentInfo(19, "English Horn"),
                new InstrumentInfo(20, "Clarinet Solo"),
                new InstrumentInfo(21, "Clarinet Section"),
                new InstrumentInfo(22, "Bass Clarinet"),
                new InstrumentInfo(23, "Bassoon Solo"),
                new InstrumentInfo(24, "Bassoon Section"),
                new InstrumentInfo(25, "Contrabassoon Solo"),
                new InstrumentInfo(26, "Alto Flute"),
                new InstrumentInfo(27, "Trumpet Solo"),
                new InstrumentInfo(28, "Trumpet Section"),
                new InstrumentInfo(29, "Horn Solo"),
                new InstrumentInfo(30, "Horn Section"),
                new InstrumentInfo(31, "Tenor Trombone So"),
                new InstrumentInfo(32, "Trombone Section"),
                new InstrumentInfo(33, "Bass Trombone Sol"),
                new InstrumentInfo(34, "Tuba Solo"),
                new InstrumentInfo(35, "Mixed Choir"),
                new InstrumentInfo(36, "All Percussion"),
                new InstrumentInfo(37, "Bass Drum"),
                new InstrumentInfo(38, "Cymbals"),
                new InstrumentInfo(39, "Glockenspiel"),
                new InstrumentInfo(40, "Timpani"),
                new InstrumentInfo(41, "Triangle"),
                new InstrumentInfo(42, "Xylophone"),
                new InstrumentInfo(43, "Chimes")));

            // Sound fonts come back in the order they were added, so when the defaults are in use,
            // index 0 is the Arachno entry and index 5 the Sonatina one.
            return sfList;
        }

        /// <summary>
        /// Writes the list currently held in SoundFontList, whether it came from a file or from the
        /// defaults. It cannot change what is in memory, only what a later start may load. If
        /// jsonFile is one of the three paths the static constructor probes, for example
        /// BaseDirectory\SoundFontLibrary.json, the next process start reads this file instead of
        /// the built-in list; a file saved anywhere else is never read back by this class.
        /// </summary>
        public static void SaveToJson(string jsonFile)
        {
            // File.WriteAllText creates the file or overwrites an existing one in full, and throws
            // if jsonFile is null or empty or its folder does not exist; unlike the loader,
            // nothing here catches, so the caller sees the exception. The text written is whatever
            // the ToIndentedJson extension returns for the list; if Json.NET later cannot read it
            // back into SoundFontInfo objects, the next start falls back to the defaults without
            // notice.
            File.WriteAllText(jsonFile, SoundFontList.ToIndentedJson());
        }
    }
}

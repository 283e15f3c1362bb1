using System.ComponentModel;

namespace MimeNo.Utilities.Enum
{
    /// <summary>
    /// Values 1 to 16 group features for display. None means ungrouped.
    /// The PascalCase names that the teaching screen switches on are aliases of the group that
    /// opens the same kind of view (Description = the server's catalogue name); 17 to 22 have no
    /// counterpart among 1 to 16 and match a catalogue entry by their own name.
    /// </summary>
    public  enum FeatureTypeGroup
    {
        None = 0,
        [Description("知识小课堂")]
        MUSIC_KNOWLEDGE = 1,
        [Description("知识小课堂")]
        MusicKnowledge = MUSIC_KNOWLEDGE,
        [Description("快乐识谱")]
        PITCH_INTERVAL_RHYTHM = 2,
        [Description("快乐识谱")]
        SheetMusic = PITCH_INTERVAL_RHYTHM,
        [Description("音乐欣赏")]
        MUSIC_APPRECIATE = 3,
        [Description("音乐欣赏")]
        MusicAppreciation = MUSIC_APPRECIATE,
        [Description("分段赏析")]
        PART_APPRECIATE = 4,
        [Description("分段赏析")]
        MusicReview = PART_APPRECIATE,
        [Description("分段唱")]
        PART_SING = 5,
        [Description("分段唱")]
        Singing = PART_SING,
        [Description("基础乐理")]
        BASE_MUSICTHEORY = 6,
        [Description("音乐常识")]
        MUSIC_GENERALKNOWLEDGE = 7,
        [Description("练声")]
        PRACTICE_SOUND = 8,
        [Description("发声练习")]
        SING_PRACTICE = 9,
        [Description("歌词编创")]
        LYRIC_CREATING = 10,
        [Description("旋律编创")]
        MELODY_CREATING = 11,
        [Description("旋律编创")]
        MelodyCreating = MELODY_CREATING,
        [Description("节奏编创")]
        RHYTHM_CREATING = 12,
        [Description("节奏编创")]
        RhythmCreating = RHYTHM_CREATING,
        [Description("音色编创")]
        TONE_CREATING = 13,
        [Description("音色编创")]
        ToneCreating = TONE_CREATING,
        [Description("范唱")]
        MODEL_SINGING = 14,
        [Description("范唱")]
        Performance = MODEL_SINGING,
        [Description("伴奏")]
        ACCOMPANY = 15,
        [Description("伴奏")]
        CreateAccompany = ACCOMPANY,
        [Description("课堂活动")]
        CLASS_ACTIVITY = 16,
        Pulse = 17,
        SpeedCreating = 18,
        NumberCreating = 19,
        StaffAsToneCreating = 20,
        StaffAsRhythmCreating = 21,
        Polyphony = 22,
        
    }
}

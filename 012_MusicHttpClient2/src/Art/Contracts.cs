namespace Music.HttpClient2.Art
{
    /// <summary>
    ///     当前页面
    /// </summary>
    public enum CurPages
    {
        /// <summary>
        ///     无
        /// </summary>
        None = 0,

        /// <summary>
        ///     教学展示
        /// </summary>
        TeachingView = 10,

        /// <summary>
        ///     乐理练习-进度
        /// </summary>
        MusicTheoryPracticeProgress = 11,

        /// <summary>
        ///     乐理练习-成绩
        /// </summary>
        MusicTheoryPracticeResult = 12,

        /// <summary>
        ///     听音识谱练习-成绩
        /// </summary>
        ListeningPracticeResults = 13,

        /// <summary>
        ///     随机点名
        /// </summary>
        RandomRollCall = 14,

        /// <summary>
        ///     听音识谱-进度
        /// </summary>
        ListeningPracticeProgress = 15,
    }

    /// <summary>
    /// 听音识谱-类型
    /// </summary>
    public enum ListeningPracticeTypes
    {
        /// <summary>
        /// 旋律练习
        /// </summary>
        Melody=0,

        /// <summary>
        /// 节奏练习
        /// </summary>
        Rhythm=1,
    }

    /// <summary>
    /// 教学展示-类型
    /// </summary>
    public enum TeachingTypes
    {
        /// <summary>
        /// 乐理
        /// </summary>
        MusicTheory=0,

        /// <summary>
        /// 鉴赏
        /// </summary>
        Appreciation=1,

        /// <summary>
        /// 听音识谱
        /// </summary>
        Listen=2,
    }
}

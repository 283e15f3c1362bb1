namespace Music.MusicXml.Model
{
    /// <summary>
    /// 调式类别: 大小调, 教会调式, 五声, 六声 and 七声 modes.
    /// </summary>
    public enum ToneModeTypes
    {
        Size,
        Church,
        FiveTones,
        SixTonesQingJiao,
        SixTonesBianZhi,
        SixTonesBianGong,
        SixTonesRen,
        SevenTonesYaYue,
        SevenTonesQingYue,
        SevenTonesYanYue
    }

    /// <summary>
    /// 调式产生的区域.
    /// </summary>
    public enum ToneModeAreas
    {
        Western,
        ChineseNation
    }
}

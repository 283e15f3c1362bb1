namespace Music.Common.Enums
{
    /// <summary>
    /// 资源文件的类别
    /// </summary>
    public enum FileTypeInfo
    {
        file,
        gp3,
        dtx,
        ppt,
        Word,
        PDF,
        Audio,
        Video,
        Image
    }
}

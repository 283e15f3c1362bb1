namespace Music.AudioBase.Enum
{
    /// <summary>
    /// 键名记号
    /// </summary>
    public enum KeySignature
    {
        /// <summary>
        /// C♭大调
        /// </summary>
        CFlatMajor,

        /// <summary>
        /// G♭大调
        /// </summary>
        GFlatMajor,

        /// <summary>
        /// D♭大调
        /// </summary>
        DFlatMajor,

        /// <summary>
        /// A♭大调
        /// </summary>
        AFlatMajor,

        /// <summary>
        /// E♭大调
        /// </summary>
        EFlatMajor,

        /// <summary>
        /// B♭大调
        /// </summary>
        BFlatMajor,

        /// <summary>
        /// F大调
        /// </summary>
        FMajor,

        /// <summary>
        /// C大调
        /// </summary>
        CMajor,

        /// <summary>
        /// G大调
        /// </summary>
        GMajor,

        /// <summary>
        /// D大调
        /// </summary>
        DMajor,

        /// <summary>
        /// A大调
        /// </summary>
        AMajor,

        /// <summary>
        /// E大调
        /// </summary>
        EMajor,

        /// <summary>
        /// B大调
        /// </summary>
        BMajor,

        /// <summary>
        /// F♯大调
        /// </summary>
        FSharpMajor,

        /// <summary>
        /// C♯大调
        /// </summary>
        CSharpMajor,

        /// <summary>
        /// A♭小调
        /// </summary>
        AFlatMinor,

        /// <summary>
        /// E♭小调
        /// </summary>
        EFlatMinor,

        /// <summary>
        /// B♭小调
        /// </summary>
        BFlatMinor,

        /// <summary>
        /// F小调
        /// </summary>
        FMinor,

        /// <summary>
        /// C小调
        /// </summary>
        CMinor,

        /// <summary>
        /// G小调
        /// </summary>
        GMinor,

        /// <summary>
        /// D小调
        /// </summary>
        DMinor,

        /// <summary>
        /// A小调
        /// </summary>
        AMinor,

        /// <summary>
        /// E小调
        /// </summary>
        EMinor,

        /// <summary>
        /// B小调
        /// </summary>
        BMinor,

        /// <summary>
        /// F♯小调
        /// </summary>
        FSharpMinor,

        /// <summary>
        /// C♯小调
        /// </summary>
        CSharpMinor,

        /// <summary>
        /// G♯小调
        /// </summary>
        GSharpMinor,

        /// <summary>
        /// D♯小调
        /// </summary>
        DSharpMinor,

        /// <summary>
        /// A♯小调
        /// </summary>
        ASharpMinor
    }
}

namespace Music.HttpClient2
{
    /// <summary>
    ///     设备类型
    /// </summary>
    public enum DeviceTypes
    {
        /// <summary>
        ///     IOS phone
        /// </summary>
        Iphone = 1,

        /// <summary>
        ///     PC端
        /// </summary>
        Pc = 2,

        /// <summary>
        ///     IOS HD(平板)
        /// </summary>
        Pad = 3,

        /// <summary>
        ///     安卓手机
        /// </summary>
        AndroidPhone = 4,
    }
}

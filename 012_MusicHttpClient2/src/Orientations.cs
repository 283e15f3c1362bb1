namespace Music.HttpClient2
{
    /// <summary>
    /// Values start at 1, so default(Orientations), which is 0, is neither member.
    /// </summary>
    public enum Orientations
    {
        /// <summary>
        ///     水平
        /// </summary>
        Horizontal = 1,

        /// <summary>
        ///     垂直
        /// </summary>
        Vertical = 2
    }
}

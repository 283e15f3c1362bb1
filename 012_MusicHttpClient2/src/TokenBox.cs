namespace Music.HttpClient2
{
    /// <summary>
    /// 用于缓存token的装置，token常用于身份验证.
    /// 不同的应用需要要不同的token
    /// </summary>
    public class TokenBox
    {
        /// <summary>
        /// 默认TokenBox. 如果不需要不同的TokenBox，可以直接使用此TokenBox
        /// </summary>
        public static TokenBox Default { get; } = new TokenBox();
        /// <summary>
        /// Read on every request. The Login methods return a token but never store it here.
        /// </summary>
        public string Token { get; set; }
    }
}

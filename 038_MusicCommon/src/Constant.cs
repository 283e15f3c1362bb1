using System;
using System.Collections.Generic;

namespace Music.Common
{
    public static class Constant
    {
        /// <summary>
        /// 唱名,按简谱数字 1..7 排列(下标为数字减 1)
        /// </summary>
        public static readonly Lazy<List<string>> LazyLstSingNames =
            new Lazy<List<string>>(() => new List<string> { "do", "re", "mi", "fa", "sol", "la", "si" });

        /// <summary>
        /// 唱名,按音名 C D E F G A B 排列(固定唱名)
        /// </summary>
        public static readonly Lazy<List<string>> LazyLstSingNames2 =
            new Lazy<List<string>>(() => new List<string> { "do", "re", "mi", "fa", "sol", "la", "si" });
    }
}

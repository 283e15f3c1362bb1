using System;
using System.ComponentModel;
using System.Reflection;

namespace BaseExtensions
{
    public static class EnumExt
    {
        /// <summary>
        /// 枚举值的 [Description] 文本,没有时返回枚举名
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var name = value.ToString();
            var field = value.GetType().GetField(name);
            var attribute = field?.GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? name;
        }
    }
}

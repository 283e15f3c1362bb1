using System;
using System.ComponentModel;
using System.Reflection;

namespace Music.Common
{
    public static class EnumDescriptionExt
    {
        /// <summary>
        /// 枚举值的 [Description] 文本,没有时返回枚举名
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var name = value.ToString();
            var attribute = value.GetType().GetField(name)?.GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? name;
        }

        /// <summary>
        /// 由 [Description] 文本(或枚举名)取得枚举值;找不到时为 default(T)
        /// </summary>
        public static T GetValueFromDescription<T>(this string description) where T : struct, Enum
        {
            foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var attribute = field.GetCustomAttribute<DescriptionAttribute>();
                if (attribute?.Description == description || field.Name == description)
                    return (T)field.GetValue(null);
            }
            return default;
        }
    }
}

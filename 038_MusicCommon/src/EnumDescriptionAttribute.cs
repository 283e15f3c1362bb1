using System;

namespace Music.Common
{
    /// <summary>
    /// 枚举项的编码、上级名称与名称
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumDescriptionAttribute : Attribute
    {
        public EnumDescriptionAttribute(string code, string parentName, string name)
        {
            Code = code;
            ParentName = parentName;
            Name = name;
        }

        public string Code { get; }

        public string ParentName { get; }

        public string Name { get; }
    }
}

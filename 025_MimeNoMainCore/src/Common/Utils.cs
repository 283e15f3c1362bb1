/*
 * Holds two lazily built lookup tables that map each of the four listed TeachForm values to a pack
 * URI in the MimeNo.Resource assembly: one table for small icons and one for larger images. Each
 * Lazy builds its dictionary on first Value access, and the default Lazy mode makes that first
 * build thread-safe. Consumers such as the teach-form converter read Value and look up by key.
 */
using System;
using System.Collections.Generic;
using MimeNo.Utilities.Enum;

namespace MimeNo.MainCore.Common
{
    /// <summary>
    /// The fields are read-only, but the dictionaries they hold are mutable. A TeachForm value not
    /// listed here has no entry, so look it up with ContainsKey or TryGetValue before indexing.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// 教学种类图标
        /// </summary>
        public static readonly Lazy<Dictionary<TeachForm, string>> TeachFormIcons =
            new Lazy<Dictionary<TeachForm, string>>(() => new Dictionary<TeachForm, string>()
            {
                {
                    TeachForm.Listen,
                    "pack://application:,,,/MimeNo.Resource;component/Theme/Image/TeachType/ListenIcon.png"
                },
                {
                    TeachForm.Sing,
                    "pack://application:,,,/MimeNo.Resource;component/Theme/Image/TeachType/SingIcon.png"
                },
                {
                    TeachForm.Skill,
                    "pack://application:,,,/MimeNo.Resource;component/Theme/Image/TeachType/SkillIcon.png"
                },
                {
                    TeachForm.Create,
                    "pack://application:,,,/MimeNo.Resource;component/Theme/Image/TeachType/CreateIcon.png"
                }
            });

        /// <summary>
        /// 教学种类图片
        /// </summary>
        public static readonly Lazy<Dictionary<TeachForm, string>> TeachFormImages =
            new Lazy<Dictionary<TeachForm, string>>(() => new Dictionary<TeachForm, string>()
            {
                {
                    TeachForm.Listen,
                    "pack://application:,,,/MimeNo.Resource;component/Theme/Image/TeachType/Listen.png"
                },
                {
                    TeachForm.Sing,
                    "pack://application:,,,/MimeNo.Resource;component/Theme/Image/TeachType/Sing.png"
                },
                {
                    TeachForm.Skill,
                    "pack://application:,,,/MimeNo.Resource;component/Theme/Image/TeachType/Skill.png"
                },
                {
                    TeachForm.Create,
                    "pack://application:,,,/MimeNo.Resource;component/Theme/Image/TeachType/Create.png"
                }
            });

    }
}

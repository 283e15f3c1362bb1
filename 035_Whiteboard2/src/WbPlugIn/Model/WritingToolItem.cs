/*
 * Holds the data for one writing-tool menu entry: an icon, a tooltip, a name, a group name and a
 * Type. The parameterised constructor builds the icon from a pack URI under Res/Imgs in the
 * Whiteboard2 assembly, freezes it, and then copies the other arguments into the properties.
 */
using System;
using System.Windows.Media.Imaging;

namespace Whiteboard2.WbPlugIn.Model
{
    /// <summary>
    /// 《书写工具》 菜单项
    /// </summary>
    class WritingToolItem
    {
        //属性:图标
        public BitmapImage Icon { get; set; }

        //属性:提示
        public string ToolTip { get; set; }

        //属性:名称
        public string Name { get; set; }

        //属性:组名
        public string GroupName { get; set; }

        //属性:类型
        public Type ToolType { get; set; }    

        /// <summary>
        /// 构造方法:空方法
        /// </summary>
        public WritingToolItem() { }

        /// <summary>
        /// 构造方法:带参数
        /// </summary>
        /// <param name="strIconName">图标名</param>
        /// <param name="strToolTip">提示</param>
        /// <param name="strName">名称</param>
        /// <param name="strGrpName">分组名</param>
        /// <param name="type">类型</param>
        public WritingToolItem(string strIconName, string strToolTip, string strName, string strGrpName,Type type)
        {
            // The icon name gets ".png" appended, so "pen" resolves to .../Res/Imgs/pen.png;
            // nothing here checks that the resource exists.
            var bitmapImage = new BitmapImage(new Uri("pack://application:,,,/Whiteboard2;component/Res/Imgs/" + strIconName + ".png", UriKind.RelativeOrAbsolute));
            // Freezing makes the image read-only so it can be shared across threads; checking
            // CanFreeze first avoids the exception Freeze throws when freezing is impossible.
            if (!bitmapImage.IsFrozen && bitmapImage.CanFreeze)
            {
                bitmapImage.Freeze();
            }

            this.Icon = bitmapImage;
            this.ToolTip = strToolTip;
            this.Name = strName;
            this.GroupName = strGrpName;
            this.ToolType = type;
        }
    }
}

using System;
using System.Windows.Controls;

namespace Whiteboard2.WritingTools
{
    /// <summary>
    /// Describes one tool button: the WritingTool type, its name and its icon.
    /// </summary>
    public class ToolInfoWrapper
    {
        /// <summary>
        /// ToolType ，指 WritingTool 的类型
        /// </summary>
        public Type ToolType { get; set; }

        /// <summary>
        /// 工具的名称
        /// </summary>
        public string ToolName { get; set; }

        /// <summary>
        /// 工具按钮的图标
        /// </summary>
        public Image Image { get; set; }

        public string GroupName { get; set; }
    }
}

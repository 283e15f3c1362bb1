using System.Windows;

namespace Music.Common
{
    public static class Common
    {
        /// <summary>
        /// 无边框、普通状态下铺满主屏幕(盖住任务栏)
        /// </summary>
        public static void SetNormalFullScreen(Window window)
        {
            window.WindowState = WindowState.Normal;
            window.WindowStyle = WindowStyle.None;
            window.ResizeMode = ResizeMode.NoResize;
            window.Left = 0;
            window.Top = 0;
            window.Width = SystemParameters.PrimaryScreenWidth;
            window.Height = SystemParameters.PrimaryScreenHeight;
        }
    }
}

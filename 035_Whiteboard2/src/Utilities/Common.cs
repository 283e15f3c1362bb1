/*
 * Static helpers for hex conversion of byte arrays, double min/max extensions, screen geometry
 * from Windows Forms Screen data, temp paths and device-to-WPF coordinate conversion. The screen
 * methods sort screens by the X of their working area, so index 0 is the leftmost screen and
 * serves as fallback and starting rectangle. The methods do not depend on each other, and the only
 * field is the lazy label table.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using Point = System.Windows.Point;
using Screen = System.Windows.Forms.Screen;

namespace Whiteboard2.Utilities;

public static class Common
{
    /// <summary>
    /// Maps 0 and 1 to display labels; the table is built on first use.
    /// </summary>
    internal static readonly Lazy<Dictionary<int, string>> SaveOpts =
        new Lazy<Dictionary<int, string>>(() => new Dictionary<int, string> { { 0, "是" }, { 1, "否" } });

    public static string ToHex(this byte[] bytes)
    {
        var sb = new System.Text.StringBuilder();
        // Two uppercase hex digits per byte. Example: {10, 255} gives "0AFF"; an empty array gives
        // an empty string.
        foreach (var b in bytes) sb.AppendFormat("{0:X2}", b);
        var result = sb.ToString();
        sb.Clear();
        return result;
    }

    public static byte[]? HexToBytes(this string strHex)
    {
        // Blank input returns null. Input is upper-cased, so 'a' to 'f' decode like 'A' to 'F'.
        if (string.IsNullOrWhiteSpace(strHex)) return null;
        var tmp = strHex.ToUpper();
        // An odd length is padded with '0': "ABC" becomes "ABC0" and yields {0xAB, 0xC0}.
        if (strHex.Length % 2 == 1) tmp += "0";
        var result = new byte[tmp.Length >> 1];
        for (var i = 0; i < (tmp.Length >> 1); i++)
            result[i] = (byte)((GetHexVal(tmp[i << 1]) << 4) + GetHexVal(tmp[(i << 1) + 1]));
        return result;
    }

    public static int GetHexVal(char hex)
    {
        // Characters below ':' are digits and lose 48; others lose 55, so 'A' (65) gives 10 and
        // 'F' gives 15. Only 0-9 and upper-case A-F give values from 0 to 15.
        return hex - (hex < ':' ? 48 : 55);
    }

    public static double MaxWith(this double num1, double num2)
    {
        return Math.Max(num1, num2);
    }

    public static double MinWith(this double num1, double num2)
    {
        return Math.Min(num1, num2);
    }

    /// <summary>
    /// 获取窗口区域的显示内容
    /// </summary>
    /// <param name="pt"></param>
    /// <returns></returns>
    public static Rect GetWindowPartOfScreen(Point pt)
    {
        var allScreen = Screen.AllScreens.OrderBy(n => n.WorkingArea.X).ToArray();
        // The point is truncated to whole pixels before the test. If no working area contains it,
        // the leftmost screen is returned.
        var screen = allScreen.FirstOrDefault(sc => sc.WorkingArea.Contains(new System.Drawing.Point((int)pt.X, (int)pt.Y)));
        if (screen != null) return new Rect(screen.WorkingArea.X, screen.WorkingArea.Y, screen.WorkingArea.Width, screen.WorkingArea.Height);
        var sw = allScreen[0];
        return new Rect(sw.WorkingArea.X, sw.WorkingArea.Y, sw.WorkingArea.Width, sw.WorkingArea.Height);
    }

    public static Rect GetWindowPartOfScreen()
    {
        // Starts from the leftmost screen's working area and widens the corners over the other
        // screens. Working areas leave out taskbars, unlike the Bounds used by
        // GetBoundsOfAllScreen.
        var allScreen = Screen.AllScreens.OrderBy(n => n.WorkingArea.X).ToArray();
        var curScreen = new Rect(allScreen[0].WorkingArea.X, allScreen[0].WorkingArea.Y, allScreen[0].WorkingArea.Width, allScreen[0].WorkingArea.Height);
        var topLeft = new Point(curScreen.X, curScreen.Y);
        var bottomRight = new Point(curScreen.Right, curScreen.Bottom);

        foreach (var screen in allScreen)
        {
            var curPt = new Point(screen.WorkingArea.X + 1, screen.WorkingArea.Y + 1);
            if (screen.WorkingArea.Right > bottomRight.X)
                bottomRight.X = Math.Max(screen.WorkingArea.Right, bottomRight.X);
            if (curPt.X < topLeft.X)
                topLeft.X = Math.Min(screen.WorkingArea.X, topLeft.X);

            if (screen.WorkingArea.Bottom > bottomRight.Y)
                bottomRight.Y = Math.Max(screen.WorkingArea.Bottom, bottomRight.Y);
            if (curPt.Y < bottomRight.Y)
                topLeft.Y = Math.Min(screen.WorkingArea.Y, topLeft.Y);
        }

        return new Rect(topLeft, bottomRight);
    }

    public static int GetScreenNum()
    {
        return Screen.AllScreens.Count();
    }

    /// <summary>
    /// 获取多屏幕边界
    /// </summary>
    /// <returns></returns>
    public static Rect GetBoundsOfAllScreen()
    {
        // Union of full screen bounds. Example: two 1920x1080 screens at X 0 and X 1920 give
        // Rect(0,0,3840,1080); a screen at negative X moves the left edge below 0.
        var allScreen = Screen.AllScreens.OrderBy(n => n.WorkingArea.X).ToArray();
        var curScreen = new Rect(allScreen[0].Bounds.X, allScreen[0].Bounds.Y, allScreen[0].Bounds.Width, allScreen[0].Bounds.Height);
        var topLeft = new Point(curScreen.X, curScreen.Y);
        var bottomRight = new Point(curScreen.Right, curScreen.Bottom);

        foreach (var screen in allScreen)
        {
            topLeft.X = Math.Min(screen.Bounds.X, topLeft.X);
            topLeft.Y = Math.Min(screen.Bounds.Y, topLeft.Y);

            bottomRight.X = Math.Max(screen.Bounds.Right, bottomRight.X);
            bottomRight.Y = Math.Max(screen.Bounds.Bottom, bottomRight.Y);
        }

        return new Rect(topLeft, bottomRight);
    }

    public static string GetTempDataPath()
    {
        var str = Path.GetTempPath();
        // Ensures a trailing backslash before combining. The folder is created on the first call
        // and reused afterwards.
        str = str.Substring(str.Length - 1) == "\\" ? str : str + "\\";
        str = Path.Combine(str, "renromex\\wb");
        if (!Directory.Exists(str)) Directory.CreateDirectory(str);
        return str;
    }

    public static Point TransformFromDevice(this Point pt, System.Windows.Media.Visual visual)
    {
        // Throws ApplicationException when the visual is not connected to a PresentationSource.
        // The transform maps device pixels to WPF units; at a 1.5 scale, device (300,150) becomes
        // (200,100).
        var source = PresentationSource.FromVisual(visual);
        if (source == null) throw new ApplicationException("转换失败,无法取得 PresentationSource");
        var compositionTarget = source.CompositionTarget;
        if (compositionTarget == null) throw new ApplicationException("转换失败,无法取得 Composition");
        var transform = compositionTarget.TransformFromDevice;
        return transform.Transform(pt);
    }


    public static string GetTempFilePath(string strExt)
    {
        var str = Path.GetTempPath();
        str = str.Substring(str.Length - 1) == "\\" ? str : str + "\\";
        var sb = new System.Text.StringBuilder();
        sb.Append(str);
        // The extension is appended as given, so it must include its dot: ".png" gives
        // <temp>\<guid>.png. Each call gives a new name, and no file is created.
        sb.Append(Guid.NewGuid().ToString());
        sb.Append(strExt);
        var rst = sb.ToString();
        sb.Clear();
        return rst;
    }
}

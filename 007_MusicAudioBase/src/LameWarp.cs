/*
 * Converts a WAV file to MP3 by running lame.exe from the application's base directory as a hidden
 * child process, blocking until it exits.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Music.AudioBase
{
    public static class LameWarp
    {
        public static void WavToMp3(string wavFile, string mp3File)
        {
            var lameExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lame.exe");
            if (File.Exists(lameExe))
            {
                // -b 128 asks lame for a 128 kbps bitrate; each path is wrapped in double quotes
                // so that a path containing spaces stays a single argument.
                RunExe(lameExe, " -b 128 \"" + wavFile + "\" \"" + mp3File + "\"");
            }
            else
            {
                throw new Exception("未找到lame.exe");
            }
        }

        private static void RunExe(string strExePath, string strParameters)
        {
            if (string.IsNullOrWhiteSpace(strExePath))
            {
                return;
            }

            using (var p = new Process()) //建立外部程序信息
            {
                p.StartInfo.UseShellExecute = false; //不使用操作系统外壳程序启动进程
                p.StartInfo.CreateNoWindow = true; //不显示程序窗口
                // BeginOutputReadLine below throws unless output is redirected, and redirection in
                // turn requires UseShellExecute to be false.
                p.StartInfo.RedirectStandardOutput = true; //重定向外部程序的标准输出
                p.StartInfo.FileName = strExePath;
                //要执行的程序名称
                if (!string.IsNullOrWhiteSpace(strParameters))
                {
                    p.StartInfo.Arguments = strParameters;
                }

                // The handler is attached before Start so that no output line is missed; each
                // non-empty line is echoed to the console.
                p.OutputDataReceived += P_OutputDataReceived;
                p.Start(); //启动进程
                p.BeginOutputReadLine();
                p.WaitForExit(); //等待外部程序执行完毕
            }
        }

        private static void P_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Data))
            {
                Console.WriteLine(e.Data);
            }
        }
    }
}

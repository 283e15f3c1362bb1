/*
 * Reads a JSON array of Instrument entries from a file in the working directory into one shared
 * list, keeping only four fixed names, and can write a given list back as JSON. The lazily created
 * single instance owns that list. Load must run before GetInstrument can find anything, and each
 * successful Load replaces the list's contents.
 */
using BaseExtensions;
using Music.Logger2;
using MimeNo.Pattern.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace MimeNo.Pattern
{
    /// <summary>
    /// 这是鼓点列表的加载类
    /// </summary>
    public class InstrumentLoader
    {
        #region 静态单例模式

        private static InstrumentLoader _instance;

        private InstrumentLoader()
        {

        }

        public static InstrumentLoader Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Created on the first read of Instance, so every caller shares the same
                    // Instruments list.
                    _instance = new InstrumentLoader();
                }
                return _instance;
            }
        }

        #endregion

        /// <summary>
        /// 存储鼓点列表
        /// </summary>
        public List<Instrument> Instruments { get; } = new List<Instrument>();

        #region 读取Json 鼓点配置文件

        /// <summary>
        /// 读取 鼓点集合
        /// </summary>
        public void Load(string filename = "drums.json")
        {
            // The path is resolved against the current working directory, so the file found
            // depends on where the process was started.
            var filePath = Path.Combine(Environment.CurrentDirectory, filename);
            if (!File.Exists(filePath))
            {
                throw new ApplicationException("不存在的 Instrument 配置文件\t" + filePath);
            }

            var instruments = JsonConvert.DeserializeObject<List<Instrument>>(File.ReadAllText(filePath));
            // An empty array in the file throws here instead of leaving an empty list.
            if (!instruments.Any())
            {
                throw new ApplicationException("无效的 Instrument 配置文件\t" + filePath);
            }

            // Clearing happens only after both checks pass, so a failed load keeps the previous
            // contents.
            Instruments.Clear();
            // Entries with any other name are dropped, and duplicates of an allowed name are kept.
            Instruments.AddRange(instruments.Where(item => item.Name == "军鼓" || item.Name == "底鼓" || item.Name == "踩镲" || item.Name == "吊镲"));
        }

        /// <summary>
        /// 保存 鼓点 名称，音频对应设置
        /// </summary>
        /// <param name="instrumentList"></param>
        /// <param name="file"></param>
        public static bool SaveInstrumentSet(List<Instrument> instrumentList, string file = null)
        {
            if (instrumentList == null || instrumentList.Count == 0)
            {
                return false;
            }

            try
            {
                var json = JsonConvert.SerializeObject(instrumentList);
                // A null file name falls back to the same default that Load reads.
                File.WriteAllText(Path.Combine(Environment.CurrentDirectory, file ?? "drums.json"), json);
            }
            catch (Exception e)
            {
                // The error is logged without waiting, and the caller only sees false.
                OnlineLogger.Default.TryAddErrorLogAsync(e, "MimeNo", Thread.CurrentThread.ManagedThreadId, "").IgnoreCompletion();
                return false;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// 根据鼓点名获取相关的数据
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Instrument GetInstrument(string name)
        {
            // Returns the first entry whose name matches exactly, or null if none matches.
            for (int i = 0; i < Instruments.Count; i++)
            {
                if (Instruments[i].Name == name)
                {
                    return Instruments[i];
                }
            }
            return null;
        }
    }
}

/*
 * Holds a drum pattern as an ordered collection of AudioTracks, each with BeatCount times
 * DrumConsts.HitsPerBeat notes, plus tempo and name. Load reads a pattern file that is either
 * plain XML or AES-encrypted. It then rebuilds the tracks in LoadFromXmlText by merging the file's
 * Drum elements with InstrumentLoader's catalog of default instruments. LoadDrumFile is a lighter
 * reader that builds name-only tracks without audio and reports problems as negative codes. Save
 * writes the same XML shape back. The remaining methods reach a track by position or by exact name
 * through IndexOf and delegate to AudioTrack.
 */
using NAudio.Utils;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Xml;
using WpfFrame;
using System.Windows.Media.Animation;
using System.IO;
using System;
using BaseExtensions;

namespace MimeNo.Pattern.Model
{
    public class Percussion
    {
        // 默认拍数
        public const int DefaultBeatCount = 4;

        //鼓谱XML文件的根节点
        private readonly string _drumsNodeName = "Drums";
        /// <summary>
        /// Name of the root element. Load also searches the raw file for this text to tell plain
        /// XML from encrypted content.
        /// </summary>
        private readonly string _drumsRootName = "Percussion";

        /// <summary>
        /// Backing field for BeatCount; AddTrack and InsertTrack size new tracks from it.
        /// </summary>
        private int _beats;

        public Percussion(int beatCount = DefaultBeatCount)
        {
            _beats = beatCount;

            // AudioTracks is always null at this point in a new instance, so this creates the
            // collection.
            if (AudioTracks == null)
            {
                AudioTracks = new ObservableCollection<AudioTrack>();
            }
            else
            {
                AudioTracks.Clear();
            }
        }


        /// <summary>
        /// 定义节拍数
        /// </summary>
        public int BeatCount
        {
            get { return _beats; }
            set
            {
                _beats = value;
                //从音轨中得到每行的音符数量
                //拍数小改变，只有当节拍大于初始化时AudioTracks不会为空即不为null
                if (AudioTracks?.FirstOrDefault() != null && AudioTracks.FirstOrDefault().DrumNotes != null)
                {
                    int oldNoteCount = AudioTracks.FirstOrDefault().DrumNotes.Count;
                    int newNoteCount = _beats * DrumConsts.HitsPerBeat;

                    //如果当前设置的节拍数比原来的长，
                    if (newNoteCount > oldNoteCount)
                    {
                        //为每个音轨添加音符
                        for (int i = 0; i < AudioTracks.Count; i++)
                        {
                            for (int j = oldNoteCount; j < newNoteCount; j++)
                            {

                                AudioTracks[i].AddDrum(false);
                            }
                        }
                    }
                    else if (newNoteCount < oldNoteCount)
                    {
                        //为每个音轨删除音符
                        for (int i = 0; i < AudioTracks.Count; i++)
                        {
                            int j = oldNoteCount;
                            // Runs oldNoteCount - newNoteCount times, each time removing the note at
                            // newNoteCount, which trims the tail.
                            while (newNoteCount < j--)
                            {
                                AudioTracks[i].DrumNotes.RemoveAt(newNoteCount);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 定义节拍速度
        /// </summary>
        public int Tempo { get; set; }
        /// <summary>
        /// 此鼓点名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 标识是否添加了鼓点，防止频繁点击提示保存
        /// </summary>
        public bool IsSaved { get; set; }
        /// <summary>
        /// 当前选中收点的节拍轨道索引
        /// </summary>
        public int CurrentTrack { get; set; }
        /// <summary>
        /// 节拍轨道集合
        /// </summary>
        public ObservableCollection<AudioTrack> AudioTracks { get; private set; }

        #region 方法

        /// <summary>
        /// 重新加载鼓点文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="isRhythm"></param>
        public void Load(string fileName, bool isRhythm = false)
        {
            if (!File.Exists(fileName)) throw new FileNotFoundException("指定的文件不存在", fileName);

            byte[] buff = File.ReadAllBytes(fileName);//加密的buffer
            // The bytes are decoded with the system default encoding only to test for the marker
            // text. Content that lacks it is treated as encrypted and decrypted with
            // AesHelper.Key, provided a key is set.
            string txt = Encoding.Default.GetString(buff);
            if (!txt.Contains("Percussion") && !string.IsNullOrWhiteSpace(AesHelper.Key))
            {
                buff = AesHelper.Decrypt(buff, AesHelper.Key);
            }
            // Plain or decrypted, the bytes are then read as UTF-8. If the marker is still absent,
            // for instance when no key is set for an encrypted file, loading fails with
            // FormatException.
            var xml = Encoding.UTF8.GetString(buff);
            if (!xml.Contains("Percussion")) throw new FormatException("鼓谱文件格式错误,缺少字段\"Percussion\"");

            LoadFromXmlText(isRhythm, xml);
        }

        private void LoadFromXmlText(bool isRhythm, string xmlText)
        {
            if (xmlText[0] == 0xFEFF) xmlText = "<" + xmlText.Substring(xmlText.IndexOf('<') + 1);
            //读取配置文件，加载打击乐列表
            var document = new XmlDocument();
            // Clearing the resolver stops the parser from fetching external DTDs or entities
            // referenced by the text.
            document.XmlResolver = null;
            document.LoadXml(xmlText);

            //1.读取根节点
            var root = document.SelectSingleNode(_drumsRootName);
            if (root == null)
            {
                throw new FormatException("鼓谱文件格式错误,缺少字段\"Percussion\"");
            }

            //2.读取节拍速度
            var oSpeed = root.SelectSingleNode("Speed");
            if (oSpeed == null)
            {
                throw new FormatException("鼓谱文件格式错误,缺少字段\"Speed\"");
            }
            // Convert.ToInt32 throws FormatException on non-numeric text, here and for the other
            // numeric fields.
            Tempo = Convert.ToInt32(oSpeed.InnerText);
            //3.读取音轨数量
            var oTC = root.SelectSingleNode("TrackCount");
            if (oTC == null)
            {
                throw new FormatException("鼓谱文件格式错误,缺少字段\"TrackCount\"");
            }
            // Only the node's presence and numeric form are checked. The value is discarded, and
            // the track count comes from the Drum elements instead.
            Convert.ToInt32(oTC.InnerText);
            //4.读取拍数
            var oBeatCount = root.SelectSingleNode("BeatCount");
            if (oBeatCount == null)
            {
                throw new FormatException("鼓谱文件格式错误,缺少字段\"BeatCount\"");
            }
            // Assigning BeatCount also resizes the tracks still held from before; those tracks are
            // cleared further down anyway.
            BeatCount = Convert.ToInt32(oBeatCount.InnerText);
            //5.读取Drums节点
            var oDrums = root.SelectSingleNode(_drumsNodeName);
            if (oDrums == null)
            {
                throw new FormatException("鼓谱文件格式错误,缺少字段\"Drums\"");
            }

            XmlNode nodeDrum;
            Instrument inst = null;
            AudioTrack curAT = null;
            // Tracks are collected here first and placed into AudioTracks only after the
            // default-instrument ordering below.
            var readTracks = new ObservableCollection<AudioTrack>();

            for (int i = 0; i < oDrums.ChildNodes.Count; i++)
            {
                nodeDrum = oDrums.ChildNodes[i];

                // Drum elements whose Name is unknown to InstrumentLoader are skipped. A Drum
                // element without a Name attribute throws.
                inst = InstrumentLoader.Instance.GetInstrument(nodeDrum.Attributes["Name"].InnerText);
                if (inst != null)
                {
                    curAT = new AudioTrack(inst);
                    // InitTrack throws when the instrument's wave file is missing, which aborts
                    // the whole load.
                    curAT.InitTrack(BeatCount, inst.WavFile);
                   
                    // The comparison is made in upper case, so the "True" that Save writes from a
                    // bool matches.
                    curAT.IsEnabled = (nodeDrum.Attributes["IsUsed"].InnerText.ToUpper() == "TRUE");
                    //专家用
                    if (nodeDrum.Attributes["Intensity"] != null)
                    {
                        curAT.Intensity = Convert.ToInt32(nodeDrum.Attributes["Intensity"].InnerText);
                    }

                    if (nodeDrum.ChildNodes.Count > 0)
                    {
                        
                        foreach (XmlNode node in nodeDrum.ChildNodes) //读取音轨节点下的音符列表
                        {
                            // Attributes are read by position: first the note index, then an
                            // optional intensity, matching the order Save writes. Indexes outside
                            // the track, such as those past a smaller BeatCount, are ignored.
                            int index = Convert.ToInt32(node.Attributes[0].InnerText);
                            if (index >= 0 && index < curAT.DrumNotes.Count)
                            {
                                //2014-12-15，增加判断读取音符强度
                                if (node.Attributes.Count >= 2 && node.Attributes[1] != null)
                                    curAT.DrumNotes[index].Intensity = Convert.ToInt32(node.Attributes[1].InnerText);

                                // Only listed notes become hits; all others keep the unhit
                                // defaults from InitTrack.
                                curAT.DrumNotes[index].IsHit = true;
                            }
                        }
                    }
                    readTracks.Add(curAT);
                }
            }
            if (AudioTracks != null)
            {
                AudioTracks.Clear();
            }
            else
            {
                AudioTracks = new ObservableCollection<AudioTrack>();
            }


            //获取插入的音轨数量
            //xml里有的音轨显示，xml里没有的音轨补齐
            //打开新作品时查找默认打开了的依据存储好的音轨，若存在则取出显示，不存在则添加默认的到鼓谱中显示
            if (!isRhythm)
            {
                // Default-used instruments come first, in catalog order. Each one reuses the
                // file's track whose name matches ignoring case, or else gets a new, enabled track
                // with no hits.
                var list = InstrumentLoader.Instance.Instruments.Where(item => item.DefaultUsed).ToList();
                foreach (var instance in list)
                {
                    AudioTrack trk = readTracks.Where(item => item.TrackName.ToUpper().Equals(instance.Name.ToUpper()))
                                               .FirstOrDefault();
                    if (trk != null)
                        AudioTracks.Add(trk);
                    else
                    {
                        curAT = new AudioTrack(instance);
                        curAT.InitTrack(BeatCount, instance.WavFile);
                        
                        curAT.IsEnabled = true;

                        AudioTracks.Add(curAT);
                    }
                }
            }
            else
            {
                // Rhythm mode fills in only instruments marked both default-used and IsRhythm.
                var list = InstrumentLoader.Instance.Instruments.Where(item => item.DefaultUsed && item.IsRhythm).ToList();
                foreach (var instance in list)
                {
                    AudioTrack trk = readTracks.Where(item => item.TrackName.ToUpper().Equals(instance.Name.ToUpper()))
                                               .FirstOrDefault();
                    if (trk != null)
                        AudioTracks.Add(trk);
                    else
                    {
                        curAT = new AudioTrack(instance);
                        curAT.InitTrack(BeatCount, instance.WavFile);

                        curAT.IsEnabled = true;

                        AudioTracks.Add(curAT);
                    }
                }
            }
            // The remaining tracks from the file follow in file order, and in rhythm mode only
            // those whose instrument is marked IsRhythm. If the file names an instrument twice,
            // the first copy fills its default slot and the second is appended here.
            foreach (var readTrack in readTracks)
            {
                if (!AudioTracks.Contains(readTrack) && (!isRhythm || InstrumentLoader.Instance.GetInstrument(readTrack.TrackName).IsRhythm))
                    AudioTracks.Add(readTrack);
            }

            
        }

        /// <summary>
        /// 加载鼓点文件
        /// </summary>
        /// <param name="name">鼓点文件名</param>
        /// <returns></returns>
        public int LoadDrumFile(string name)
        {
            // Returns 0 on success and a negative code otherwise. -1 means a missing file, a
            // missing root or any exception; -10 means no Speed; -11 means no TrackCount or no
            // BeatCount; -2 means no Drums.
            if (!File.Exists(name)) return -1;

            // The collection is replaced before parsing, so a failed load leaves it empty or
            // partly filled. The BeatCount assignment below then has no tracks to resize.
            AudioTracks = new ObservableCollection<AudioTrack>();

            try
            {
                //读取配置文件，加载打击乐列表
                var document = new XmlDocument();
                document.XmlResolver = null;
                
                // The file is parsed directly with no decryption step, so only plain XML files can
                // succeed here.
                document.Load(name);

                //1.读取根节点
                var root = document.SelectSingleNode(_drumsRootName);
                if (root == null) return -1;
                //2.读取节拍速度
                var oSpeed = root.SelectSingleNode("Speed");
                if (oSpeed == null)
                {
                    return -10;
                }
                Tempo = Convert.ToInt32(oSpeed.InnerText);
                //3.读取音轨数量
                var oTC = root.SelectSingleNode("TrackCount");
                if (oTC == null)
                {
                    return -11;
                }
                Convert.ToInt32(oTC.InnerText);
                //4.读取拍数
                var oBeatCount = root.SelectSingleNode("BeatCount");
                if (oBeatCount == null)
                {
                    return -11;
                }
                BeatCount = Convert.ToInt32(oBeatCount.InnerText);
                //5.读取Drums节点
                var oDrums = root.SelectSingleNode(_drumsNodeName);
                if (oDrums == null)
                {
                    return -2;
                }

                XmlNode nodeDrum;
                AudioTrack curAT = null;

                //取出所有音轨信息
                for (int i = 0; i < oDrums.ChildNodes.Count; i++)
                {
                    nodeDrum = oDrums.ChildNodes[i];
                    var curName = nodeDrum.Attributes["Name"].InnerText;
                    if (curName != null)
                    {
                        // Tracks are built from the name alone, without consulting
                        // InstrumentLoader, so they carry no images, colour or audio.
                        curAT = new AudioTrack(curName);
                        curAT.InitTrack(BeatCount);
                        
                        curAT.IsEnabled = (nodeDrum.Attributes["IsUsed"].InnerText.ToUpper() == "TRUE");
                        // Unlike LoadFromXmlText, this requires an Intensity attribute on each
                        // Drum and a second attribute on each Note. A missing one throws, and the
                        // catch turns that into -1.
                        curAT.Intensity = Convert.ToInt32(nodeDrum.Attributes["Intensity"].InnerText);
                        //取音轨里的音符
                        if (nodeDrum.ChildNodes.Count > 0)
                        {
                            foreach (XmlNode node in nodeDrum.ChildNodes)
                            {
                                int index = Convert.ToInt32(node.Attributes[0].InnerText);
                                if (index >= 0 && index < curAT.DrumNotes.Count)
                                {
                                    curAT.DrumNotes[index].Intensity = Convert.ToInt32(node.Attributes[1].InnerText);
                                    curAT.DrumNotes[index].IsHit = true;
                                }
                            }
                        }
                        AudioTracks.Add(curAT);
                    }
                }
            }
            catch
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// 存档
        /// </summary>
        /// <param name="fileName"></param>
        public void Save(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName)) throw new ArgumentNullException("fileName");
            // At least one track is required, so a pattern without tracks cannot be saved.
            if (AudioTracks == null || AudioTracks.Count <= 0) throw new ApplicationException("没有音轨数据.");
            //文件以utf-8编码保存
            using (var xmlWriter = new XmlTextWriter(fileName, Encoding.UTF8))
            {
                //使用自动缩进便于阅读 
                xmlWriter.Formatting = Formatting.Indented;
                //写入文档头信息 
                xmlWriter.WriteStartDocument();
                //写入注释 
                xmlWriter.WriteComment("This XML file represents the details of an Percussion");

                //1.写入Bank跟节点，相当于HTML文件根标签<Percussion></Percussion> 
                xmlWriter.WriteStartElement(_drumsRootName);
                //2.写入Speed节点 <Speed>120</Speed> 
                xmlWriter.WriteElementString("Speed", Tempo.ToString());
                //3.写入TrackCount节点 
                xmlWriter.WriteElementString("TrackCount", AudioTracks.Count.ToString());
                //4.写入BeatCount节点 
                xmlWriter.WriteElementString("BeatCount", BeatCount.ToString());
                //5.写入Drums节点 
                xmlWriter.WriteStartElement(_drumsNodeName);
                for (int i = 0; i < AudioTracks.Count; i++)
                {
                    xmlWriter.WriteStartElement("Drum");

                    // Row records the track position, but neither loader reads it. IsUsed is
                    // written as bool text, for example True.
                    xmlWriter.WriteAttributeString("Row", i.ToString());
                    xmlWriter.WriteAttributeString("Name", AudioTracks[i].TrackName);
                    xmlWriter.WriteAttributeString("IsUsed", AudioTracks[i].IsEnabled.ToString());
                    xmlWriter.WriteAttributeString("Intensity", AudioTracks[i].Intensity.ToString());
                    #region 遍历此轨道的音符

                    if (AudioTracks[i].DrumNotes != null)
                    {
                        for (int j = 0; j < AudioTracks[i].DrumNotes.Count; j++)
                        {
                            // Only hit notes are written, so intensities set on unhit notes are
                            // not kept.
                            if (AudioTracks[i].IsHit(j))
                            {
                                xmlWriter.WriteStartElement("Note");
                                xmlWriter.WriteAttributeString("Index", j.ToString());
                                // Index must stay the first attribute and Intensity the second,
                                // because both loaders read them by position.
                                xmlWriter.WriteAttributeString("Intensity",
                                                               AudioTracks[i].SetIntensity(j).ToString());
                                xmlWriter.WriteEndElement();
                            }
                        }
                    }

                    #endregion
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();

                //关闭根标签
                xmlWriter.WriteEndElement();
                //写入文档结尾 
                xmlWriter.WriteEndDocument();
                //输入内容到磁盘并关闭句柄 
                xmlWriter.Close();
            }
        }

        /// <summary>
        /// 获取给定音轨名称的索引值
        /// </summary>
        /// <param name="trkName">音轨名称</param>
        private int IndexOf(string trkName)
        {
            // Uses an exact, case-sensitive comparison and returns the first match, unlike the
            // case-insensitive matching in LoadFromXmlText.
            for (int i = 0; i < AudioTracks.Count; i++)
            {
                if (trkName == AudioTracks[i].TrackName) return i;
            }
            return -1;
        }
        /// <summary>
        /// 音轨是否被音击，索引号的方案
        /// </summary>
        public bool IsHit(int track, int note)
        {
            // Any out-of-range track or note gives false. The string overload relies on this to
            // turn the -1 of an unknown name into false.
            return (AudioTracks != null) && (track >= 0) && (track < AudioTracks.Count) && AudioTracks[track].IsHit(note);
        }
        /// <summary>
        /// 音轨是否被音击，字符串方案
        /// </summary>
        /// <param name="trkName">音轨名称</param>
        /// <param name="note">打击位置</param>
        /// <returns>true - 被击中,false - 未被击中</returns>
        public bool IsHit(string trkName, int note)
        {
            return IsHit(IndexOf(trkName), note);
        }

        /// <summary>
        /// 音轨打击,索引号的方案
        /// </summary>
        /// <param name="track">音轨号</param>
        /// <param name="note">位置</param>
        /// <param name="value">置击中状态</param>
        public int Hit(int track, int note, bool value)
        {
            // Passes on the HitState code from AudioTrack.Hit; an out-of-range track is reported
            // as Invalid.
            if (track >= 0 && track < AudioTracks.Count)
                return AudioTracks[track].Hit(note, value);

            return (int)HitState.Invalid;
        }
        /// <summary>
        /// 音轨打击,字符串方案
        /// </summary>
        /// <param name="trkName">音轨名称</param>
        /// <param name="note">位置</param>
        /// <param name="value">置击中状态</param>
        public int Hit(string trkName, int note, bool value)
        {
            // An unknown name makes IndexOf return -1, which leads to Invalid.
            if (IndexOf(trkName) >= 0 && IndexOf(trkName) < AudioTracks.Count)
                return Hit(IndexOf(trkName), note, value);

            return (int)HitState.Invalid;
        }

        /// <summary>
        /// 设置强度,2014-12-15增加
        /// </summary>
        /// <param name="track">音轨号</param>
        /// <param name="note">位置</param>
        /// <param name="value">强度值</param>
        public int Intensity(int track, int note, int value)
        {
            // A value of -1 reads instead of writing, following AudioTrack.SetIntensity. Otherwise
            // 0 means stored, and -1 means an out-of-range track or note.
            if (track >= 0 && track < AudioTracks.Count)
                return AudioTracks[track].SetIntensity(note, value);

            return -1;
        }
        /// <summary>
        /// 设置强度,2014-12-15增加
        /// </summary>
        /// <param name="trkName">音轨名称</param>
        /// <param name="note">位置</param>
        /// <param name="value">强度值</param>
        public int Intensity(string trkName, int note, int value)
        {
            if (IndexOf(trkName) >= 0 && IndexOf(trkName) < AudioTracks.Count)
                return AudioTracks[IndexOf(trkName)].SetIntensity(note, value);

            return -1;
        }

        /// <summary>
        /// 获取强度,2014-12-15增加
        /// </summary>
        /// <param name="trkName">音轨名称</param>
        /// <param name="note">位置</param>
        public int GetIntensity(string trkName, int note)
        {
            // Returns the note's intensity, or -1 when the name is unknown or the note is out of
            // range.
            if (IndexOf(trkName) >= 0 && IndexOf(trkName) < AudioTracks.Count)
                return AudioTracks[IndexOf(trkName)].SetIntensity(note);

            return -1;
        }
        /// <summary>
        /// 获取强度,2014-12-15增加
        /// </summary>
        /// <param name="track">音轨</param>
        /// <param name="note">位置</param>
        public int GetIntensity(int track, int note)
        {
            // Returns the note's intensity, or -1 when the track or note is out of range.
            if (track >= 0 && track < AudioTracks.Count)
                return AudioTracks[track].SetIntensity(note);

            return -1;
        }

        /// <summary>
        /// 添加一个音轨
        /// </summary>
        /// <param name="instrument">音轨信息</param>
        public bool AddTrack(Instrument instrument)
        {
            var curAT = new AudioTrack(instrument);
            // InitTrack throws if the wave file is missing, and then nothing is added; when it
            // returns, the result is true.
            var bRst = curAT.InitTrack(_beats, instrument.WavFile);
            AudioTracks.Add(curAT);
            return bRst;
        }

        /// <summary>
        /// 添加一个指定的音轨到指定位置
        /// </summary>
        /// <param name="index">指定位置</param>
        /// <param name="instrument">音轨信息</param>
        public bool InsertTrack(int index, Instrument instrument)
        {
            // Any index at or past the end appends, so InsertTrack(Count, x) behaves like
            // AddTrack(x).
            if (index >= AudioTracks.Count)//如果超过范围则添加到最后
            {
                return AddTrack(instrument);
            }

            if (index < 0)
            {
                throw new Exception("Invalid index：" + index);
            }

            var curAT = new AudioTrack(instrument);
            var bRst = curAT.InitTrack(_beats, instrument.WavFile);
            // The new track goes before the one currently at index.
            AudioTracks.Insert(index, curAT);
            return bRst;
        }

        /// <summary>
        /// 替换一个指定的音轨
        /// </summary>
        /// <param name="orgName">原始音轨名称</param>
        /// <param name="instrument">准备替换为的音轨信息</param>
        public bool ReplaceTrack(string orgName, Instrument instrument)
        {
            int id = IndexOf(orgName);

            if (id >= 0)
            {
                // Inserting at the old position pushes the old track to id + 1, where it is then
                // removed. For tracks A, B, C, replacing B with X gives A, X, B, C and then A, X,
                // C.
                bool bResult = InsertTrack(id, instrument);

                if (bResult)
                {
                    AudioTracks.RemoveAt(id + 1);
                }

                return bResult;
            }
            throw new Exception("Not find Track:" + orgName);
        }

        /// <summary>
        /// 删除一个音轨
        /// </summary>
        /// <param name="trkName">音轨名称</param>
        public void RemoveTrack(string trkName = null)
        {
            int nIndex;

            // With no name, the last track is removed. On an empty collection the index is -1, and
            // the exception below is thrown.
            if (string.IsNullOrEmpty(trkName))
            {
                nIndex = AudioTracks.Count - 1;
            }
            else
            {
                nIndex = IndexOf(trkName);
            }

            if (nIndex >= 0)
            {
                AudioTracks.RemoveAt(nIndex);
            }
            else
            {
                throw new Exception("Not find Track：" + trkName);
            }
        }
        #endregion
    }
}

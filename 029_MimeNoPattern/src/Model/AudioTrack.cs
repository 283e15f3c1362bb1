/*
 * Models one drum row as a bindable list of DrumNote steps, along with the images, colour and
 * audio sample that represent the row. Every property raises change notification through the
 * NotificationObject base only when its value actually changes. A track is built either from an
 * Instrument, which loads its artwork and colour, or from a bare name, which sets nothing else.
 * InitTrack must then run to create the note list, and only the overload taking a wave file also
 * loads MusicSource. Hit, IsHit and SetIntensity index into that list and report an out-of-range
 * index through their return value instead of throwing.
 */
using Music.AudioBase;
using NAudio.Wave.SampleProviders;
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WpfFrame;

namespace MimeNo.Pattern.Model
{
    /// <summary>
    /// 音轨物理层，对应一行鼓，管理音轨对象
    /// </summary>
    public class AudioTrack : NotificationObject
    {
        private ObservableCollection<DrumNote> _drumNotes;
        private string _trackName;
        private string _trackImage;
        private int _noteCount;
        private ImageSource _simpleImage;
        private ImageSource _volumeImage;
        private ImageBrush _oddImage;
        private ImageBrush _evenImage;
        private ImageBrush _closeImage;
        private SolidColorBrush _brush;
        private SampleSource _musicSource;
        private bool _isEnabled;
        private bool _isCurrentTrack;
        /// <summary>
        /// Track-level intensity, kept apart from each note's own Intensity; Percussion saves and
        /// loads it as the Intensity attribute of the Drum element.
        /// </summary>
        private int _intensity = 3;

        /// <summary>
        /// 一个音轨包含的鼓音符集合
        /// </summary>
        public ObservableCollection<DrumNote> DrumNotes
        {
            get { return _drumNotes; }
            // Only InitTrack creates the list, so DrumNotes stays null until it runs. The Equals
            // check compares references and skips the notification when the same instance is
            // assigned again.
            private set
            {
                if (Equals(DrumNotes, value)) return;

                _drumNotes = value;
                OnPropertyChanged("DrumNotes");
            }
        }
        /// <summary>
        /// 音轨名称
        /// </summary>
        public string TrackName
        {
            get { return _trackName; }
            set
            {
                if (string.Equals(_trackName, value, StringComparison.Ordinal)) return;

                _trackName = value;
                OnPropertyChanged("TrackName");
            }
        }
        /// <summary>
        /// 音轨图片
        /// </summary>
        public string TrackImage
        {
            get { return _trackImage; }
            set
            {
                if (string.Equals(_trackImage, value, StringComparison.Ordinal)) return;

                _trackImage = value;
                OnPropertyChanged("TrackImage");
            }
        }
        /// <summary>
        /// 音轨持有的音符数量
        /// </summary>
        public int NoteCount
        {
            get { return _noteCount; }
            // Only InitTrack sets this. AddDrum and removals made directly on DrumNotes leave it
            // unchanged, so DrumNotes.Count is the live length of the track.
            private set
            {
                if (_noteCount == value) return;

                _noteCount = value;
                OnPropertyChanged("NoteCount");
            }
        }
        /// <summary>
        /// 音轨打击图片
        /// </summary>
        public ImageSource SimpleImage
        {
            get { return _simpleImage; }
            set
            {
                if (Equals(_simpleImage, value)) return;
                _simpleImage = value;
                OnPropertyChanged("SimpleImage");
            }
        }

        /// <summary>
        /// 音轨音量图片
        /// </summary>
        public ImageSource VolumeImage
        {
            get { return _volumeImage; }
            set
            {
                if (Equals(_volumeImage, value)) return;
                _volumeImage = value;
                OnPropertyChanged("VolumeImage");
            }
        }
        /// <summary>
        /// 奇数小节打击图片
        /// </summary>
        public ImageBrush OddImage
        {
            get { return _oddImage; }
            set
            {
                if (Equals(_oddImage, value)) return;
                _oddImage = value;
                OnPropertyChanged("OddImage");
            }
        }
        /// <summary>
        /// 偶数小节打击图片
        /// </summary>
        public ImageBrush EvenImage
        {
            get { return _evenImage; }
            set
            {
                if (Equals(_evenImage, value)) return;
                _evenImage = value;
                OnPropertyChanged("EvenImage");
            }
        }
        /// <summary>
        /// 音轨关闭打击图片
        /// </summary>
        public ImageBrush CloseImage
        {
            get { return _closeImage; }
            set
            {
                if (Equals(_closeImage, value)) return;
                _closeImage = value;
                OnPropertyChanged("CloseImage");
            }
        }
        /// <summary>
        /// 音轨底纹颜色
        /// </summary>
        public SolidColorBrush HueBrush
        {
            get { return _brush; }
            set
            {
                if (Equals(_brush, value)) return;
                _brush = value;
                OnPropertyChanged("HueBrush");
            }
        }
        /// <summary>
        /// 音轨声音
        /// </summary>
        internal SampleSource MusicSource
        {
            get { return _musicSource; }
            set
            {
                if (Equals(_musicSource, value)) return;
                _musicSource = value;
                OnPropertyChanged("MusicSource");
            }
        }
        /// <summary>
        /// 音轨是否可用
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled == value) return;

                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }
        /// <summary>
        /// 是否为当前选中的音轨
        /// </summary>
        public bool IsCurrentTrack
        {
            get { return _isCurrentTrack; }
            set
            {
                if (_isCurrentTrack == value) return;

                _isCurrentTrack = value;
                OnPropertyChanged("IsCurrentTrack");
            }
        }
        /// <summary>
        /// 音轨表示音符强度，2014-12-15增加
        /// </summary>
        public int Intensity
        {
            get { return _intensity; }
            set
            {
                if (_intensity == value) return;
                _intensity = value;
                OnPropertyChanged("Intensity");
            }
        }

        #region 方法

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="instrument">音轨元数据</param>
        internal AudioTrack(Instrument instrument)
        {
            // TrackName has to be set first, because every image path below is built from it.
            TrackName = instrument.Name;

            // Images are pack URIs inside the MimeNo.DrumControl assembly, named after the track:
            // name_v.png for volume, name.png for both odd and even measures, and name_c.png for
            // the closed state. SimpleImage is not set here.
            VolumeImage = new BitmapImage(new Uri("pack://application:,,,/MimeNo.DrumControl;component/Theme/Images/" + TrackName + "_v.png", UriKind.RelativeOrAbsolute));
            OddImage = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/MimeNo.DrumControl;component/Theme/Images/" + TrackName + ".png", UriKind.RelativeOrAbsolute)));
            EvenImage = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/MimeNo.DrumControl;component/Theme/Images/" + TrackName + ".png", UriKind.RelativeOrAbsolute)));
            CloseImage = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/MimeNo.DrumControl;component/Theme/Images/" + TrackName + "_c.png", UriKind.RelativeOrAbsolute)));

            // Freezing makes each image and brush read-only, which lets WPF share it and use it
            // from threads other than the one that created it.
            VolumeImage.Freeze();
            OddImage.Freeze();
            EvenImage.Freeze();
            CloseImage.Freeze();

            // BackGround must be a colour string that ColorConverter can parse, such as a colour
            // name or a #RRGGBB value. The boxed result is then unboxed to Color.
            HueBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(instrument.BackGround));

            // A track built from an Instrument starts enabled and not selected.
            IsEnabled = true;
            IsCurrentTrack = false;
        }


        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="trackname">音轨元数据</param>
        internal AudioTrack(string trackname)
        {
            // Only the name is set. No images, brush or audio are loaded, IsEnabled stays false,
            // and DrumNotes stays null until InitTrack(int) runs.
            TrackName = trackname;
        }
        /// <summary>
        /// 初始化默认的音符数据
        /// </summary>
        /// <returns>true-成功，false-失败</returns>
        internal bool InitTrack(int beatCount, string wavFile)
        {
            if (DrumNotes == null)
            {
                DrumNotes = new ObservableCollection<DrumNote>();
            }
            // Clearing first means that re-initialising replaces the existing notes instead of
            // appending to them.
            DrumNotes.Clear();

            //为音轨添加默认的音符
            NoteCount = beatCount * DrumConsts.HitsPerBeat;
            for (int n = 0; n < NoteCount; n++)
            {
                // Each of the NoteCount notes (beatCount times DrumConsts.HitsPerBeat) starts
                // unhit at DrumConsts.DefaultIntensity.
                DrumNotes.Add(new DrumNote(false, DrumConsts.DefaultIntensity));
            }

            //打开音乐，绑定到音轨
            if (!System.IO.File.Exists(wavFile)) throw new System.Exception("音频文件不存在：" + wavFile);

            // The note list is rebuilt before the file check above, so a missing file throws with
            // the new notes already in place and the previous MusicSource still kept.
            MusicSource = SampleSource.CreateFromWaveFile(wavFile);

            // Failures surface only as exceptions, so the method returns true whenever it returns.
            return true;
        }

        /// <summary>
        /// 初始化默认的音符数据
        /// </summary>
        internal void InitTrack(int beatCount)
        {
            // Unlike the overload above, existing notes are not cleared, and the default notes are
            // appended after any already present. LoadDrumFile calls it only on a freshly
            // constructed track, where the list starts empty.
            if (DrumNotes == null)
            {
                DrumNotes = new ObservableCollection<DrumNote>();
            }

            //为音轨添加默认的音符
            NoteCount = beatCount * DrumConsts.HitsPerBeat;
            for (int n = 0; n < NoteCount; n++)
            {
                DrumNotes.Add(new DrumNote(false, DrumConsts.DefaultIntensity));
            }
        }
        /// <summary>
        /// 根据传入的索引找到对应的音符位置
        /// </summary>
        /// <param name="index">索引位置</param>
        public bool IsHit(int index)
        {
            // A null list, a negative index, or an index at or past the end all yield false
            // instead of throwing.
            return !(DrumNotes == null) && (DrumNotes.Count > index) && index >= 0 && DrumNotes[index].IsHit;
        }

        /// <summary>
        /// 音轨打击
        /// </summary>
        internal int Hit(int index, bool value)
        {
            // Returns HitState values cast to int: Invalid for a missing list or an out-of-range
            // index, Unchanged when the note already has the requested state, and Success after a
            // change.
            if (DrumNotes != null && DrumNotes.Count > index && index >= 0)
            {
                if (DrumNotes[index].IsHit == value) return (int)HitState.Unchanged;

                DrumNotes[index].IsHit = value;
                return (int)HitState.Success;
            }
            else
            {
                return (int)HitState.Invalid;
            }
        }

        /// <summary>
        /// 设置音符强度
        /// </summary>
        /// <param name="index">音符所在位置</param>
        /// <param name="newValue">强度值</param>
        /// <returns>如果为-1则表示强度为空</returns>
        internal int SetIntensity(int index, int newValue = -1)
        {
            // Serves as both getter and setter. The default -1 reads the note's intensity, any
            // other value is stored and 0 is returned, and an out-of-range index returns -1.
            // DrumNotes must not be null here.
            if (DrumNotes.Count > index && index >= 0)
            {
                if (newValue == -1)
                {
                    //看作获取音符强度
                    return DrumNotes[index].Intensity;
                }
                else
                {
                    DrumNotes[index].Intensity = newValue;
                    return 0;
                }

            }

            return -1;
        }


        //添加一个鼓音符对象
        public void AddDrum(bool bHit)
        {
            // Appends one unhit or hit note at DrumConsts.DefaultIntensity; Percussion.BeatCount
            // uses this to lengthen tracks. NoteCount is not updated.
            DrumNote curNote = new DrumNote(bHit, DrumConsts.DefaultIntensity);
            DrumNotes.Add(curNote);
        }
        #endregion

    }
}

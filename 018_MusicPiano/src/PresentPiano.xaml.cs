/*
 * Draws an 88-key piano (note numbers 21 to 108) on a canvas, sounds and shades keys pressed with
 * the mouse or touch, and labels notes parsed from a comma-separated string. Loaded builds the
 * keys through Init and CreatePianoKeys, sizing each key from the control width so that 21 white
 * keys span it, and a scroll bar shifts the wider keyboard sideways. Input handlers hit-test the
 * pointer to a note number and go through PianoKeyDown and PianoKeyUp. These keep one held note
 * per device in _noteNumberByDeviceId and pair each PlayTone and PressPianoKey with a later
 * ReleasePianoKey. Setting FileName parses notes into LstRealValueSteps, and DrawToneNames places
 * spelled note names over the keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Music.MusicXml.FeatureExtract;
using Music.MusicXml.Knowledge;
using Music.Audio2.SoundPlay;
using Point = System.Windows.Point;
using Brushes = System.Windows.Media.Brushes;
using System.Windows.Media;
using DependencyProperty = System.Windows.DependencyProperty;
using PropertyChangedCallback = System.Windows.PropertyChangedCallback;
using Panel = System.Windows.Controls.Panel;
using Application = System.Windows.Application;

namespace Music.Piano
{
    /// <summary>
    /// PresentPiano.xaml 的交互逻辑
    /// </summary>
    public partial class PresentPiano : UserControl
    {
        /// <summary>
        /// Created on the first Loaded event and kept across later ones; key sounds start and stop
        /// through it.
        /// </summary>
        private MidiPlayer MidiPlayer;

        /// <summary>
        /// Width the keyboard is laid out for, set by Init; every key size below is derived from
        /// it.
        /// </summary>
        private double _pianoWidth;
        /// <summary>
        /// Gap between keys; at 0, every offset term that multiplies it drops out of the layout
        /// maths.
        /// </summary>
        private const double KeyDistance = 0;
        /// <summary>
        /// Serves both as the number of white keys that fit across _pianoWidth and as the lowest
        /// note drawn, so noteNumber - WhiteKeyCount maps note 21 to index 0.
        /// </summary>
        private const int WhiteKeyCount = 21;
        private Point _startPoint;
        /// <summary>
        /// Labels added by DrawToneNames, kept so that the next call can remove exactly these from
        /// the canvas.
        /// </summary>
        private List<TextBlock> _lstTextToneName;

        public bool IsShowNoteLetters
        {
            get { return (bool)GetValue(IsShowNoteLettersProperty); }
            set { SetValue(IsShowNoteLettersProperty, value); }
        }

        public static readonly DependencyProperty IsShowNoteLettersProperty =
            DependencyProperty.Register("IsShowNoteLetters", typeof(bool), typeof(PresentPiano),
                new PropertyMetadata(false, IsShowNoteLettersPropertyChanged));

        /// <summary>
        /// Only keys already in _pianoKeys change: each white key's letter becomes Visible or
        /// Hidden, and Hidden keeps its space. CreatePianoKeys sets letters on C keys itself and
        /// does not read this property.
        /// </summary>
        private static void IsShowNoteLettersPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is PresentPiano presentPiano))
                return;

            if (!(e.NewValue is bool showNoteLetters))
                return;

            if (!showNoteLetters.Equals(e.OldValue))
            {
                if (presentPiano._pianoKeys == null)
                    return;

                foreach (PianoWhiteKey pianoWhiteKey in presentPiano._pianoKeys.Values.OfType<PianoWhiteKey>())
                    pianoWhiteKey.ShowLetter = showNoteLetters ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// 白鍵盤的寬度
        /// </summary>
        private double WhiteKeyWidth
        {
            get
            {
                // Example: a control 1050 wide gives 1050 / 21 = 50 per white key.
                return (_pianoWidth / WhiteKeyCount) - KeyDistance;
            }
        }

        /// <summary>
        /// 白鍵盤的高度
        /// </summary>
        private double WhiteKeyHeight
        {
            get
            {
                //白鍵盤的寬度 : 白鍵盤的高度 = 40 : 200
                double tempVal = WhiteKeyWidth / 40 * 200;
                // Height is five times the width, capped at 300: width 50 gives 250, while width
                // 70 would give 350 and is cut to 300.
                return tempVal > 300 ? 300 : tempVal;
            }
        }

        /// <summary>
        /// 黑鍵盤的寬度
        /// </summary>
        private double BlackKeyWidth
        {
            // Three quarters of a white key, e.g. 37.5 for a white key 50 wide.
            get { return WhiteKeyWidth / 4 * 3; }
        }

        /// <summary>
        /// 黑鍵盤的高度
        /// </summary>
        private double BlackKeyHeight
        {
            // About 0.618 of the white key height, so 250 gives 154.5.
            get { return WhiteKeyHeight * 0.618; }
        }

        /// <summary>
        /// IsPlaying
        /// </summary>
        public bool IsPlaying { get; set; }


        /// <summary>
        /// Every drawn key by note number, white ones as PianoWhiteKey and black ones as
        /// PianoBlackKey; filled by CreatePianoKeys and read by shading and letter toggling.
        /// </summary>
        private readonly Dictionary<int, UserControl> _pianoKeys = new Dictionary<int, UserControl>();
        /// <summary>
        /// Note each pointer currently holds, keyed by device id (0 for the mouse); a value of 0
        /// means nothing is held.
        /// </summary>
        private readonly Dictionary<int, int> _noteNumberByDeviceId = new Dictionary<int, int>();

        public bool IsAllowHitTest { set; get; }
        /// <summary>
        /// Time each note last sounded, used by PlayTone to skip repeats within 100 ms.
        /// </summary>
        private readonly Dictionary<int, DateTime> _tonesLastPlayDateTime = new Dictionary<int, DateTime>();


        public PresentPiano()
        {
            this.InitializeComponent();

            this.IsAllowHitTest = true;
        }

        /// <summary>
        /// 視窗讀取完成
        /// </summary>
        private async void ucPiano_Loaded(object sender, RoutedEventArgs e)
        {
            // Handlers are removed before they are added again, so a second Loaded event does not
            // attach them twice; removing one that was never attached does nothing.
            this.CnvPiano.MouseLeftButtonDown -= cnvPiano_MouseLeftButtonDown;
            this.CnvPiano.MouseLeftButtonUp -= cnvPiano_MouseLeftButtonUp;
            this.CnvPiano.MouseMove -= cnvPiano_MouseMove;
            this.CnvPiano.TouchDown -= cnvPiano_TouchDown;
            this.CnvPiano.TouchMove -= cnvPiano_TouchMove;
            this.CnvPiano.TouchUp -= cnvPiano_TouchUp;

            if (MidiPlayer == null)
            {
                MidiPlayer = new MidiPlayer();
            }

            // Keys are rebuilt on every Loaded event, from the size the control has at that
            // moment.
            this.Init();
            this.CnvPiano.MouseLeftButtonDown += cnvPiano_MouseLeftButtonDown;
            this.CnvPiano.MouseLeftButtonUp += cnvPiano_MouseLeftButtonUp;
            this.CnvPiano.MouseMove += cnvPiano_MouseMove;
            this.CnvPiano.TouchDown += cnvPiano_TouchDown;
            this.CnvPiano.TouchMove += cnvPiano_TouchMove;
            this.CnvPiano.TouchUp += cnvPiano_TouchUp;
        }

        /// <summary>
        /// 以滑鼠左鍵按下發出聲響
        /// </summary>
        private void cnvPiano_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Mouse events promoted from stylus or touch input carry a StylusDevice and are
            // dropped here, so touches are handled only by the touch handlers. After this check
            // the device id passed below is always 0.
            if (e.StylusDevice != null)
                return;

            //捕捉滑鼠事件
            this.CnvPiano.CaptureMouse();

            //紀錄開始的點
            this._startPoint = e.GetPosition(this.CnvPiano);

            //取得按下的鍵盤按鍵
            int noteNumber = GetNoteNumber(_startPoint);

            // Even a point that misses every key gives note 0, which then only releases whatever
            // the mouse held before.
            PianoKeyDown(noteNumber, e.StylusDevice?.Id ?? 0);

            e.Handled = true;
        }

        /// <summary>
        /// 以滑鼠左鍵按下發出聲響
        /// </summary>
        private void cnvPiano_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.StylusDevice != null)
                return;

            // Only drags with the left button down play keys; PianoKeyDown ignores the key already
            // held, so only a move onto a new key sounds.
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            Point currPoint = e.GetPosition(this.CnvPiano);

            //取得按下的鍵盤按鍵
            int noteNumber = GetNoteNumber(currPoint);

            PianoKeyDown(noteNumber, e.StylusDevice?.Id ?? 0);

            e.Handled = true;
        }

        /// <summary>
        /// 以滑鼠左鍵放開的事件
        /// </summary>
        private void cnvPiano_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
                return;

            // Pairs with the capture taken on button down, which lets this handler see the release
            // even when it happens outside the canvas.
            this.CnvPiano.ReleaseMouseCapture();

            PianoKeyUp(e.StylusDevice?.Id ?? 0);

            e.Handled = true;
        }

        /// <summary>
        /// 按下琴鍵時
        /// </summary>
        private void PianoKeyDown(int noteNumber, int deviceId)
        {
            // With no entry for the device, TryGetValue leaves lastNoteNumber at 0, and releasing
            // note 0 does nothing because it is out of the key range. A still-held note is not
            // replayed. Otherwise the old key is released, the new note is recorded, sounded and
            // shaded; a miss (note 0) still clears the old key.
            if (!_noteNumberByDeviceId.TryGetValue(deviceId, out int lastNoteNumber) || lastNoteNumber != noteNumber)
            {
                ReleasePianoKey(lastNoteNumber);

                _noteNumberByDeviceId[deviceId] = noteNumber;

                PlayTone(noteNumber);

                PressPianoKey(noteNumber);
            }
        }

        private void PianoKeyUp(int deviceId)
        {
            // Only a real held note is released; the entry is reset to 0 rather than removed, so
            // the next key-down on this device starts with nothing held.
            if (_noteNumberByDeviceId.TryGetValue(deviceId, out int lastNoteNumber) && lastNoteNumber != 0)
            {
                ReleasePianoKey(lastNoteNumber);
            }

            _noteNumberByDeviceId[deviceId] = 0;
        }

        private void cnvPiano_TouchDown(object sender, TouchEventArgs e)
        {
            // Capture keeps TouchMove and TouchUp for this finger coming to the canvas even after
            // it slides off.
            this.CnvPiano.CaptureTouch(e.TouchDevice);

            Point currPoint = e.GetTouchPoint(this.CnvPiano).Position;

            //取得按下的鍵盤按鍵
            int noteNumber = GetNoteNumber(currPoint);

            // Each finger has its own TouchDevice.Id, so several keys can be held at once.
            PianoKeyDown(noteNumber, e.TouchDevice.Id);

            e.Handled = true;
        }

        private void cnvPiano_TouchMove(object sender, TouchEventArgs e)
        {
            // Re-captured on each move; otherwise this matches TouchDown, so a sliding finger
            // moves its held note from key to key.
            this.CnvPiano.CaptureTouch(e.TouchDevice);

            Point currPoint = e.GetTouchPoint(this.CnvPiano).Position;

            //取得按下的鍵盤按鍵
            int noteNumber = GetNoteNumber(currPoint);

            PianoKeyDown(noteNumber, e.TouchDevice.Id);

            e.Handled = true;
        }

        private void cnvPiano_TouchUp(object sender, TouchEventArgs e)
        {
            // Releases only this finger's capture and key; entries for other fingers stay as they
            // are.
            this.CnvPiano.ReleaseTouchCapture(e.TouchDevice);

            PianoKeyUp(e.TouchDevice.Id);

            e.Handled = true;
        }

        /// <summary>
        /// 取得發出聲響的鍵盤按鍵
        /// </summary>
        private int GetNoteNumber(Point point)
        {
            //紀錄音符數字的變數，先給予預設值
            int noteNumber = 0;

            //設定進行命中測試的幾何
            PointHitTestParameters hitTestParameter = new PointHitTestParameters(point);

            //以同步的方式進行命中測試
            VisualTreeHelper.HitTest(CnvPiano, null, htrObj =>
            {
                // WPF reports hit-test results topmost first, so a black key (ZIndex 1) is found
                // before the white key under it; label TextBlocks are passed over. The first
                // Border ends the search. One without a Tag yields 60, and a Tag that cannot be
                // converted throws. With no Border hit the method returns 0.
                if (htrObj.VisualHit is Border border)
                {
                    noteNumber = border.Tag == null ? 60 : Convert.ToInt32(border.Tag);

                    return HitTestResultBehavior.Stop;
                }

                return HitTestResultBehavior.Continue;
            }, hitTestParameter);

            //回傳結果
            return noteNumber;
        }

        /// <summary>
        /// 初使化
        /// 繪製鋼琴鍵盤
        /// </summary>
        private void Init()
        {
            // ActualWidth is read first, then the declared Width, then the work area width, so a
            // control without a size yet still gets a layout.
            var tempWidth = double.IsNaN(this.ActualWidth) ? this.Width : this.ActualWidth;
            var tempHeight = double.IsNaN(this.ActualHeight) ? this.Height : this.ActualHeight;

            //實作鋼琴控制項的寬度
            this._pianoWidth = double.IsNaN(tempWidth) ? SystemParameters.WorkArea.Width : tempWidth;

            //設定鋼琴放置容器的寬度
            CnvPiano.Width = this._pianoWidth;

            //設定鋼琴放置容器的高度
            CnvPiano.Height = WhiteKeyHeight;

            //開始繪製鋼琴
            CreatePianoKeys();

            //設定捲軸背景
            VisualBrush vb = new VisualBrush(this.CnvPiano);
            // A VisualBrush of the whole keyboard is stored as the scroll bar background resource,
            // so whatever uses that resource paints a live copy of the keys.
            this.Resources["ScrollbarBackGroudBrush"] = vb;

            this.SbMove.IsEnabled = true;
            // The thumb gets the share of the bar that 21 visible white keys form of all 52: an
            // ActualWidth of 620 gives (620 - 100) * 21 / 52 = 210. The product is a double before
            // the division, so 21 / 52 is not truncated to 0.
            this.Resources["ThumbWidth"] = (this.SbMove.ActualWidth - 100) * WhiteKeyCount/52;
        }

        /// <summary>
        /// 建立鋼琴物件
        /// </summary>
        private void CreatePianoKeys()
        {
            // Clearing the canvas also removes old labels; the dictionary is cleared so that Add
            // below does not throw on duplicate note numbers when the keys are rebuilt.
            CnvPiano.Children.Clear();
            this._pianoKeys?.Clear();

            // Notes 21 through 108 inclusive make 88 keys, 52 white and 36 black.
            for (int noteNumber = WhiteKeyCount; noteNumber <= 108; noteNumber++)
            {
                // Index of the white key this note sits on, or for a black key the white key to
                // its right; both placements below count from it in WhiteKeyWidth steps. Example:
                // B0 (23) is index 1, so with width 50 its left edge is 50.
                int foreWhiteKeyNumber = GetForeWhiteKeyNumber(noteNumber);

                if (Utils.IsWhitekey(noteNumber))
                {
                    //　下方鍵盤
                    PianoWhiteKey pianoWhiteKey = new PianoWhiteKey(this.WhiteKeyWidth, this.WhiteKeyHeight)
                    {
                        WhiteKeyBorderTag = noteNumber,
                    };

                    // C keys get a letter and an octave number: 24 and 60 get 1, 72 gets 2, and so
                    // on up to 5 for 108, while 36 and 48 match no case and keep an empty number.
                    // Below 48 the letter is upper case with a subscript number; from 48 up it is
                    // lower case with a superscript.
                    if (noteNumber % 12 == 0)
                    {
                        string number = string.Empty;
                        switch (noteNumber)
                        {
                            case 24:
                            case 60:
                                number = "1";
                                break;
                            case 72:
                                number = "2";
                                break;
                            case 84:
                                number = "3";
                                break;
                            case 96:
                                number = "4";
                                break;
                            case 108:
                                number = "5";
                                break;
                        }
                        pianoWhiteKey.Number = number;
                        if (noteNumber < 48)
                        {
                            pianoWhiteKey.Letter = "C";
                            pianoWhiteKey.NumberBaselineAlignment = BaselineAlignment.Subscript;
                        }
                        else
                        {
                            pianoWhiteKey.Letter = "c";
                            pianoWhiteKey.NumberBaselineAlignment = BaselineAlignment.Superscript;
                        }
                        // Shown on C keys whatever IsShowNoteLetters holds.
                        pianoWhiteKey.ShowLetter = Visibility.Visible;
                    }

                    // Plain white is used when the themed brush resource cannot be found.
                    if (TryFindResource("PianoWhiteKeyBrush") == null)
                    {
                        pianoWhiteKey.WhiteKeyBrackground = Brushes.White;
                    }
                    else
                    {
                        pianoWhiteKey.WhiteKeyBrackground = (VisualBrush)this.TryFindResource("PianoWhiteKeyBrush");
                    }

                    //加入容器
                    CnvPiano.Children.Add(pianoWhiteKey);

                    //放置位置
                    Canvas.SetLeft(pianoWhiteKey, this.WhiteKeyWidth * foreWhiteKeyNumber + foreWhiteKeyNumber * KeyDistance);
                    Canvas.SetTop(pianoWhiteKey, 0);

                    //将白鍵設定至 _pianoKeys 字典集合中
                    _pianoKeys.Add(noteNumber, pianoWhiteKey);
                }
                else
                {
                    //半高的鍵盤
                    PianoBlackKey blackKey = new PianoBlackKey(BlackKeyWidth, BlackKeyHeight)
                    {
                        BlackKeyBorderTag = noteNumber
                    };

                    if (TryFindResource("PianoBlackKeyBrush") == null)
                    {
                        blackKey.Background = Brushes.Black;
                    }
                    else
                    {
                        blackKey.BlackKeyBrackground = (VisualBrush) this.TryFindResource("PianoBlackKeyBrush");
                    }

                    //加入容器
                    CnvPiano.Children.Add(blackKey);

                    //放置位置
                    Canvas.SetLeft(blackKey,
                        (this.WhiteKeyWidth * foreWhiteKeyNumber) +
                        ((foreWhiteKeyNumber - 1) * KeyDistance) +
                        KeyDistance - (BlackKeyWidth / 2));
                    // With KeyDistance 0, the left offset above reduces to WhiteKeyWidth * index -
                    // BlackKeyWidth / 2, which centres the black key on the line between its white
                    // neighbours. A#0 (22) has index 1, so at white width 50 it spans 31.25 to
                    // 68.75.
                    Canvas.SetTop(blackKey, 0);

                    //設定ZIndex 解決 ZOrder 問題
                    Panel.SetZIndex(blackKey, 1);

                    this._pianoKeys.Add(noteNumber, blackKey);

                }
            }

            //繪製文字
            DrawToneNames();

            //移動聯動
            SetMoveChange();
        }

        /// <summary>
        /// 取得下方白鍵
        /// </summary>
        /// <param name="value">音符數字</param>
        /// <returns>下方白鍵</returns>
        private static int GetForeWhiteKeyNumber(int value)
        {
            // Maps a note to a white-key index from 0 (note 21) to 51 (note 108). Notes below the
            // first C (24) and the top note are fixed cases. Other notes count seven white keys
            // per octave above 24, add the pitch-class position from Utils.NoteNumberIndex, and
            // add 2 for white keys 21 and 23. Black key 22 returns 1, the white key to its right.
            if (value == WhiteKeyCount)
            {
                return 0;
            }

            if (value == 22 || value == 23)
            {
                return 1;
            }

            if (value == 108)
            {
                return 51;
            }

            return ((value / 12 - 2) * 7 + Utils.NoteNumberIndex[value % 12] + 2);
        }


        /// <summary>
        /// 修改移動與滑動捲軸聯動
        /// </summary>
        private void SetMoveChange()
        {
            // The range covers 31 white-key widths, the 52 - 21 keys that do not fit in view, so
            // at Maximum the last key reaches the right edge. An arrow click steps one key, and
            // the view starts with white key 16 at the left edge.
            this.SbMove.Minimum = 0;
            this.SbMove.Maximum = 31 * (this.WhiteKeyWidth + KeyDistance);
            this.SbMove.SmallChange = this.WhiteKeyWidth + KeyDistance;
            this.SbMove.Value = 16 * (this.WhiteKeyWidth + KeyDistance);
            this.SbMove.IsEnabled = true;
        }

        /// <summary>
        /// Moves the keys with the scroll bar, whose value is how far the view has moved right.
        /// </summary>
        private void SbMove_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // A larger value shifts the keys further left: 16 keys of width 50 give X = -800.
            TfgTranslate.X = -e.NewValue;
        }

        public bool IsPrepare { set; get; }

        public int KeySig { set; get; }

        /// <summary>
        /// Stops MidiPlayer and clears IsPlaying; the notes held in _noteNumberByDeviceId are left
        /// as they are.
        /// </summary>
        public void StopPresentPlay()
        {

            MidiPlayer.Stop();

            IsPlaying = false;
        }


        public Action ActionStopOtherPlay { get; set; }

        public string FileName
        {
            get { return (string)GetValue(FileNameProperty); }
            set { SetValue(FileNameProperty, value); }
        }

        public static readonly DependencyProperty FileNameProperty =
            DependencyProperty.Register("FileName", typeof(string), typeof(PresentPiano),
                new PropertyMetadata(null, FileNamePropertyChanged));

        /// <summary>
        /// Null or blank values are ignored; any other string goes straight to OpenFile, which
        /// parses it as note codes.
        /// </summary>
        private static void FileNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PresentPiano ucPiano && e.NewValue is string filePath && !string.IsNullOrWhiteSpace(filePath))
            {
                ucPiano.OpenFile(filePath);
            }
        }

        /// <summary>
        /// 開啟檔案
        /// </summary>
        /// <param name="filePath"></param>
        public void OpenFile(string filePath)
        {
            // Playback stops first. Nothing is read from disk: the value is split on commas, and
            // each token becomes a pair of note number and step letter, the letter being the
            // token's second character. A token shorter than three characters, or with a non-digit
            // first or third character, throws before the assignment, so the earlier list stays.
            MidiPlayer?.Stop();

            this.LstRealValueSteps = filePath.Split(',').ToList().Select(t => Tuple.Create(GetNoteRealValue(t), Convert.ToChar(t.Substring(1, 1)))).ToList();

            DrawToneNames();
        }

        /// <summary>
        /// Parsed notes as pairs of note number and step letter; DrawToneNames draws one label per
        /// pair.
        /// </summary>
        public List<Tuple<int, char>> LstRealValueSteps { get; set; }

        /// <summary>
        /// 更改取得Note
        /// </summary>
        /// <param name="note"></param>
        /// <returns></returns>
        private static int GetNoteRealValue(string note)
        {
            // A token is digit, letter, digit: octave, step and accidental code. The note is
            // (octave + 2) * 12 plus the letter's semitone, so "3C1" gives 5 * 12 + 0 = 60 and
            // "4F2" gives 6 * 12 + 5 + 1 = 78.
            int zhongYingGaiNumber = Convert.ToInt32(note.Substring(0, 1));
            char zhongYingGaiToneIdx = Convert.ToChar(note.Substring(1, 1));
            int realValue = (zhongYingGaiNumber + 2) * 12 + GetToneForText(zhongYingGaiToneIdx.ToString());

            // Accidental codes: 2 raises by one semitone and 4 by two, 3 lowers by one and 5 by
            // two; any other digit, such as 1, leaves the note natural.
            int zhongYingGaiMod = Convert.ToInt32(note.Substring(2, 1));
            var mod = 0;
            switch (zhongYingGaiMod)
            {
                case 2:
                    mod = 1;
                    break;
                case 3:
                    mod = -1;
                    break;
                case 5:
                    mod = -2;
                    break;
                case 4:
                    mod = 2;
                    break;
            }

            realValue += mod;
            return realValue;
        }

        /// <summary>
        /// 取得音階音調值
        /// </summary>
        /// <param name="note"></param>
        /// <returns></returns>
        private static int GetToneForText(string note)
        {
            // Case-insensitive semitone above C for a letter, optionally with # or b; anything
            // else maps to 0, the same as C. GetNoteRealValue passes only one letter, so the
            // accidental cases are not reached from there.
            switch (note.ToLower())
            {
                case "c":
                    return 0;

                case "c#":
                case "db":
                    return 1;

                case "d":
                    return 2;

                case "d#":
                case "eb":
                    return 3;

                case "e":
                    return 4;

                case "f":
                    return 5;

                case "f#":
                case "gb":
                    return 6;

                case "g":
                    return 7;

                case "g#":
                case "ab":
                    return 8;

                case "a":
                    return 9;

                case "a#":
                case "bb":
                    return 10;

                case "b":
                    return 11;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// 繪製音階文字
        /// </summary>
        private void DrawToneNames()
        {
            // Labels from the previous call are removed first; after CreatePianoKeys has cleared
            // the canvas this finds nothing, so it matters for calls from OpenFile.
            if (_lstTextToneName != null)
            {
                foreach (TextBlock textBlock in this._lstTextToneName)
                {
                    CnvPiano.Children.Remove(textBlock);
                }
            }

            _lstTextToneName = new List<TextBlock>();

            // A null or empty list leaves the keyboard without labels.
            if (this.LstRealValueSteps == null || this.LstRealValueSteps.Count == 0)
                return;

            foreach (var t in this.LstRealValueSteps)
            {
                var txtToneName = new TextBlock
                {
                    TextAlignment = TextAlignment.Center,
                    FontSize = 20,
                    FontWeight = FontWeights.Bold,
                    Text = GetToneName(t.Item1, t.Item2)
                };

                Brush foregroundColor;
                double left, top;

                // Labels sit seven white-key widths left of the spot CreatePianoKeys gives the
                // same note: note 23 (index 1) yields -6, so at width 50 its label starts at -300.
                int foreWhiteKeyNumber = GetForeWhiteKeyNumber(t.Item1) -7;

                // White-key labels are black and as wide as a white key; black-key labels are
                // white, narrower, and offset like the black key itself.
                if (Utils.IsWhitekey(t.Item1))
                {
                    txtToneName.Width = WhiteKeyWidth;
                    left = foreWhiteKeyNumber * WhiteKeyWidth;
                    top = WhiteKeyHeight;
                    foregroundColor = Brushes.Black;
                }
                else
                {
                    txtToneName.Width = BlackKeyWidth;
                    left = foreWhiteKeyNumber * WhiteKeyWidth - BlackKeyWidth / 2;
                    top = BlackKeyHeight;
                    foregroundColor = Brushes.White;
                }

                // Raised 40 from the bottom of the matching key, so a label sits near the foot of
                // a white key or the tip of a black key.
                top -= 40;

                txtToneName.Foreground = foregroundColor;
                Canvas.SetLeft(txtToneName, left);
                Canvas.SetTop(txtToneName, top);

                Panel.SetZIndex(txtToneName, 99); //最上圖層

                _lstTextToneName.Add(txtToneName);

                CnvPiano.Children.Add(txtToneName);
            }
        }

        /// <summary>
        /// 取得音階名稱
        /// </summary>
        /// <param name="realValue"></param>
        /// <param name="step"></param>
        /// <returns></returns>
        private static string GetToneName(int realValue, char step)
        {
            // Spells realValue against the natural pitch of the step letter. The letter's base
            // semitone comes from LazyLstKeyBaseTones at the letter's index in StepsList, and the
            // octave rises from realValue / 12 - 1 until the note is within two semitones of that
            // natural.
            string toneText = step.ToString();
            var toneIdx = BaseKnowledge.StepsList.IndexOf(step);

            var keyBaseTone = ToneModeExt.LazyLstKeyBaseTones.Value[toneIdx];

            int noteBaseTone = realValue / 12 - 1;
            int diff;

            while (true)
            {
                diff = realValue - (noteBaseTone * 12 + keyBaseTone);

                if (Math.Abs(diff) <= 2)
                    break;

                noteBaseTone++;
            }

            // Offsets become prefixes: +1 "#", +2 "X", -1 "b", -2 "bb", 0 none. Example, if the
            // step's base tone is 0: realValue 61 starts at octave 4 with diff 61 - 48 = 13, and
            // the next octave gives diff 1, so "#" goes before the letter.
            switch (diff)
            {
                case 0:
                    return toneText;

                case 1:
                    return "#" + toneText;

                case 2:
                    return "X" + toneText;

                case -1:
                    return "b" + toneText;

                case -2:
                    return "bb" + toneText;
            }

            return toneText;
        }

        /// <summary>
        /// 放開發音
        /// </summary>
        private void ReleaseTone(int noteNumber)
        {
            MidiPlayer?.ReleaseToneWithSoundFont((byte)noteNumber);
        }

        private void ReleasePianoKey(int noteNumber)
        {
            if (this._pianoKeys == null)
                return;

            // Only notes 21 to 108 pass, given 88 built keys; note 0 from a miss or from an empty
            // device entry stops here before any sound call.
            int index = noteNumber - WhiteKeyCount;
            if (index < 0 || index >= this._pianoKeys.Count)
                return;

            // The sound stops before the key is repainted with its resting brush: black for pitch
            // classes 1, 3, 6, 8 and 10, white for the others.
            ReleaseTone(noteNumber);

            switch (noteNumber % 12)
            {
                case 1:
                case 3:
                case 6:
                case 8:
                case 10:
                    ShadeOneNote(noteNumber, (VisualBrush)this.TryFindResource("PianoBlackKeyBrush"), false);
                    break;
                default:
                    ShadeOneNote(noteNumber, (VisualBrush)this.TryFindResource("PianoWhiteKeyBrush"), false);
                    break;
            }
        }

        /// <summary>
        /// 發音
        /// </summary>
        private void PlayTone(int noteNumber)
        {
            // Note 0 means no key was hit, so nothing sounds.
            if (noteNumber > 0)
            {
                // 控制相同note連續發音次數，例如滑鼠點按滑動過程中，連續產生很多相同音，會造成噪音
                if (_tonesLastPlayDateTime.TryGetValue(noteNumber, out DateTime lastPlay) && DateTime.Now - lastPlay <= TimeSpan.FromMilliseconds(100))
                {
                    return;
                }

                // The time is stored only when the note actually sounds, so a steady stream of
                // repeats 50 ms apart still plays at 0 and 150 ms.
                _tonesLastPlayDateTime[noteNumber] = DateTime.Now;

                MidiPlayer?.PlayToneWithSoundFont((byte)noteNumber, 120, 0);
            }
        }

        /// <summary>
        /// 按下琴鍵
        /// </summary>
        private void PressPianoKey(int noteNumber)
        {
            if (this._pianoKeys == null)
                return;

            // Same note-range check as in ReleasePianoKey.
            int index = noteNumber - WhiteKeyCount;
            if (index < 0 || index >= this._pianoKeys.Count)
                return;

            // The pressed brush follows where black keys touch the white key. E and B (4, 11) have
            // a black neighbour only on the left; C, F (0, 5) and the lowest key 21 have one only
            // on the right. D, G and A have one on both sides, and the top key 108 has none.
            switch (noteNumber % 12)
            {
                case 1:
                case 3:
                case 6:
                case 8:
                case 10:
                    ShadeOneNote(noteNumber, (VisualBrush)this.TryFindResource("PianoBlackKeyDownBrush"), true);
                    break;

                case 4:
                case 11:
                    ShadeOneNote(noteNumber, (VisualBrush)this.TryFindResource("PianoWhiteKeyDownLeftBrush"), true);
                    break;

                default:
                    // 108 is tested first because it is also a C and would otherwise get the Right
                    // brush.
                    if (noteNumber == 108)
                    {
                        ShadeOneNote(noteNumber, (VisualBrush)this.TryFindResource("LastPianoWhiteKeyDownBrush"), true);
                    }
                    else if (noteNumber == WhiteKeyCount || noteNumber % 12 == 0 || noteNumber % 12 == 5)
                    {
                        ShadeOneNote(noteNumber, (VisualBrush)this.TryFindResource("PianoWhiteKeyDownRightBrush"), true);
                    }
                    else
                    {
                        ShadeOneNote(noteNumber, (VisualBrush)this.TryFindResource("PianoWhiteKeyDownBothBrush"), true);
                    }
                    break;
            }
        }

        /// <summary>
        /// 設定白鍵盤與半高鍵盤的按下狀態
        /// </summary>
        /// <param name="noteNumber">鍵盤的index</param>
        /// <param name="brush"></param>
        /// <param name="isPress">是否按下 : true 灰色 ; false 白色</param>
        private void ShadeOneNote(int noteNumber, Brush brush, bool isPress)
        {
            // Notes not in the dictionary are ignored; otherwise the key gets the brush and its
            // pressed flag, which ReleasePianoKey sets back to false.
            if (this._pianoKeys == null || !this._pianoKeys.ContainsKey(noteNumber))
                return;

            var item = this._pianoKeys[noteNumber];

            if (item is PianoWhiteKey)
            {
                ((PianoWhiteKey)this._pianoKeys[noteNumber]).WhiteKeyBrackground = brush;
                ((PianoWhiteKey)this._pianoKeys[noteNumber]).WhiteKeyIsPress = isPress;
            }
            else if (item is PianoBlackKey)
            {
                ((PianoBlackKey)this._pianoKeys[noteNumber]).BlackKeyBrackground = brush;
                ((PianoBlackKey)this._pianoKeys[noteNumber]).BlackKeyIsPress = isPress;
            }
        }
    }
}

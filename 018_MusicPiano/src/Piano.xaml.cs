/*
 * Draws an 88-key piano (MIDI notes 21 to 108) on the canvas CnvPiano, plays notes through
 * MidiPlayer and shades keys as pressed. The Loaded handler sizes the control from its width and
 * builds the keys, and only then attaches the mouse and touch handlers. Each handler maps a point
 * to a note by hit-testing a key Border's Tag, then pairs Play (sound plus PressKey shading) with
 * Release (stop plus normal brush). Mouse input tracks one note, while touch keeps a map from
 * touch device id to note so several fingers can hold notes. Setting CurrentPlayTime shades,
 * without sound, the notes of every Beats entry whose range contains that time.
 */
using Music.Audio2.SoundPlay;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Music.Piano
{
    public partial class Piano : UserControl
    {
        #region 属性

        /// <summary>
        /// Registered with default false; each change runs ShowLetter, which sets the letter
        /// visibility of the white keys that exist at that moment.
        /// </summary>
        public static readonly DependencyProperty IsShowNoteLettersProperty =
            DependencyProperty.Register(nameof(IsShowNoteLetters), typeof(bool), typeof(Piano), new PropertyMetadata(false, ShowLetter));

        public bool IsShowNoteLetters
        {
            get => (bool)GetValue(IsShowNoteLettersProperty);
            set => SetValue(IsShowNoteLettersProperty, value);
        }

        /// <summary>
        /// Created in the Loaded handler and reused if Loaded runs again; the null-conditional
        /// calls in Play and Release send nothing while it is null.
        /// </summary>
        private MidiPlayer MidiPlayer = null;                   //MIDI播放类
        #endregion

        #region 字段

        /// <summary>
        /// Width in pixels that _whiteKeyCount white keys must fill; it is set only in Init, so the
        /// octave buttons make each key wider rather than changing it.
        /// </summary>
        private double _pianowidth;                                                         //钢琴控件宽度
        /// <summary>
        /// Zero gap, so every position formula below reduces to multiples of WhiteKeyWidth.
        /// </summary>
        private const double KeyDistance = (0);                                          //钢琴白键之间距离
        private const int KeysPerOctave = 7;                                                //钢琴每组八度琴键数
        private const int MaxOctave = 7;                                                    //钢琴组数
        /// <summary>
        /// Number of white keys visible across _pianowidth: 52 shows the whole keyboard, while 35
        /// or 21 make each key wider and need scrolling.
        /// </summary>
        private int _whiteKeyCount = 52;                                                    //白键数量
        /// <summary>
        /// Filled by CreatePianoKeys with one entry per MIDI note from 21 to 108; the parameterless
        /// Lazy builds an empty dictionary on first access, so PianoKeys does not return null.
        /// </summary>
        private readonly Lazy<Dictionary<int, UserControl>> _lazyPianoKeys = new Lazy<Dictionary<int, UserControl>>();    //钢琴每个音符对应的琴键Dictionary<音符，琴键>
        /// <summary>
        /// Maps each touch device id to the note that finger is holding, so lifting a finger stops
        /// only its own note and the held notes can be replayed together.
        /// </summary>
        private readonly Lazy<Dictionary<int, int>> _lazyActiveTouchNoteNumbers = new Lazy<Dictionary<int, int>>(() => new Dictionary<int, int>()); //占线触摸数据集
        /// <summary>
        /// Note held by the mouse, 0 when none; a press on the same note as this one is not
        /// replayed.
        /// </summary>
        private int _curNoteNumber;                                                         //当前播放鼠标对应的音符
        /// <summary>
        /// Most recent note started by any touch, shared across fingers; touch handlers release it
        /// only when no entry in the touch map still holds it.
        /// </summary>
        private int _touchCurNoteNumber;                                                    //当前播放触摸对应的音符
        /// <summary>
        /// Last pointer position, shared by mouse and touch; the move handlers re-hit-test only
        /// when the pointer has moved more than the system drag distance from it.
        /// </summary>
        private Point _startPoint;                                                          //鼠标或触摸开始点

        #endregion

        public bool IsAllowHitTest { get; set; } = true;

        #region 构造函数

        public Piano()
        {
            InitializeComponent();
            this.DataContextChanged += Piano_DataContextChanged;
        }

        private static void Piano_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ;
        }
        /// <summary>
        /// Handlers are detached first and reattached after Init so they never run against a
        /// half-built keyboard, and because -= comes before +=, a repeated Loaded event still
        /// leaves one subscription each.
        /// </summary>
        private async void ucPiano_Loaded(object sender, RoutedEventArgs e)
        {
            //取消UI线程里对钢琴的相关事件以便初始化钢琴
            CnvPiano.MouseLeftButtonDown -= cnvPiano_MouseLeftButtonDown;
            CnvPiano.MouseLeftButtonUp -= cnvPiano_MouseLeftButtonUp;
            CnvPiano.MouseMove -= cnvPiano_MouseMove;
            CnvPiano.TouchDown -= cnvPiano_TouchDown;
            CnvPiano.TouchMove -= cnvPiano_TouchMove;
            CnvPiano.TouchUp -= cnvPiano_TouchUp;

            MidiPlayer = MidiPlayer ?? new MidiPlayer();

            Init();

            //初始化完成后绑定相关事件，准备被钢琴事件
            CnvPiano.MouseLeftButtonDown += cnvPiano_MouseLeftButtonDown;
            CnvPiano.MouseLeftButtonUp += cnvPiano_MouseLeftButtonUp;
            CnvPiano.MouseMove += cnvPiano_MouseMove;
            CnvPiano.TouchDown += cnvPiano_TouchDown;
            CnvPiano.TouchMove += cnvPiano_TouchMove;
            CnvPiano.TouchUp += cnvPiano_TouchUp;
        }
        #endregion

        #region 可视化设置相关控件及事件

        /// <summary>
        /// 与钢琴声部设置相关的属性
        /// </summary>
        private double WhiteKeyWidth => (_pianowidth / _whiteKeyCount - KeyDistance);   //白色琴键宽度，根据窗体大小和白键数量确定
        /// <summary>
        /// Height follows a 40:200 width-to-height ratio capped at 180; for example 1040 px over 52
        /// keys gives width 20, height 100, black keys 15 wide and 61.8 high, while 2080 px over 21
        /// keys gives width about 99 and the capped height 180.
        /// </summary>
        private double WhiteKeyHeight => (WhiteKeyWidth / (40.0) * (200.0)) > (180.0) ? (180.0) : ((WhiteKeyWidth / (40.0) * (200.0)));
        private double BlackKeyWidth => WhiteKeyWidth / (4.0) * (3.0);      //黑色琴键宽度
        private double BlackKeyHeight => (WhiteKeyHeight * (0.618));
        /// <summary>
        /// Keyed by MIDI note number; Release and PressKey check noteNumber - 21 against its Count,
        /// which with 88 keys accepts notes 21 to 108.
        /// </summary>
        public Dictionary<int, UserControl> PianoKeys => _lazyPianoKeys.Value;//钢琴每个音符对应的琴键

        #region 3个按钮事件

        /// <summary>
        /// Shows 21 white keys at a time: CreatePianoKeys rebuilds every key at the new width and
        /// resets the scroll bar, then the thumb is sized to the visible share of the 52 keys.
        /// </summary>
        private void btn3Octave_Click(object sender, RoutedEventArgs e)
        {
            //---------显示3组（21白键）音区

            _whiteKeyCount = 21;
            CreatePianoKeys();
            // With a scroll bar 620 px wide this gives (620 - 100) * 21 / 52 = 210 px.
            Resources["ThumbWidth"] = (SbMove.ActualWidth - (100)) * (21) / (52.0);
        }

        private void btn5Octave_Click(object sender, RoutedEventArgs e)
        {
            //---------显示5组（35白键）音区

            _whiteKeyCount = 35;
            CreatePianoKeys();
            // Same scaling with 35 of 52 keys: 520 * 35 / 52 = 350 px for a 620 px scroll bar.
            Resources["ThumbWidth"] = (SbMove.ActualWidth - (100)) * (35) / (52.0);
        }

        private void btn7Octave_Click(object sender, RoutedEventArgs e)
        {
            //---------显示7组（52白键）音区

            _whiteKeyCount = 52;
            CreatePianoKeys();
            // All 52 keys are visible, so the thumb spans the whole width minus 100, matching
            // Init.
            Resources["ThumbWidth"] = (SbMove.ActualWidth - (100)); ;
        }
        #endregion

        #region 鼠标事件

        /// <summary>
        /// 当已按下鼠标左键时发生，播放鼠标键下按的音符
        /// </summary>
        private void cnvPiano_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clears the pressed look left on any key, for example by playback shading, before
            // this press shades its own key; it does not stop any sound.
            ReleasePressKeys();
            // Capturing keeps MouseMove and MouseLeftButtonUp arriving here even when the pointer
            // leaves the canvas, so the held note can still be released.
            CnvPiano.CaptureMouse();
            var point = e.GetPosition(CnvPiano);
            _startPoint = point;
            var noteNumber = GetNoteNumber(point);
            // _curNoteNumber is 0 after a button-up, so any hit key starts; a point on no key
            // gives 0, which Play ignores, and _curNoteNumber then becomes 0.
            if (noteNumber != _curNoteNumber)
            {
                Release(_curNoteNumber);
                Play(noteNumber);
                _curNoteNumber = noteNumber;
            }

            e.Handled = true;
        }

        /// <summary>
        /// 当已按下鼠标左键时发生，播放鼠标滑过的音符
        /// </summary>
        private void cnvPiano_MouseMove(object sender, MouseEventArgs e)
        {
            // Only drags with the left button play notes; plain hovering is ignored.
            if (e.LeftButton != MouseButtonState.Pressed) return;
            CnvPiano.CaptureMouse();
            var point = e.GetPosition(CnvPiano);
            // Because _startPoint is overwritten on every move, the threshold compares with the
            // previous event, not the press point; with a drag distance of 4 px, a step from x 100
            // to 106 re-hit-tests but 100 to 103 does not.
            if ((Math.Abs(point.X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance) || (Math.Abs(point.Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance))
            {
                var noteNumber = GetNoteNumber(e.GetPosition(CnvPiano));
                // Sliding onto a new key releases the old note and plays the new one; staying on
                // the same key keeps it sounding, and sliding off every key stops the old note and
                // plays nothing.
                if (noteNumber != _curNoteNumber)
                {
                    Release(_curNoteNumber);
                    Play(noteNumber);
                    _curNoteNumber = noteNumber;
                }
            }

            _startPoint = point;

            e.Handled = true;
        }

        /// <summary>
        /// 当鼠标左键释放时发生，释放当前正在演奏的音符
        /// </summary>
        private void cnvPiano_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releases capture, stops the held note and resets _curNoteNumber to 0 so the next
            // press plays even the same key.
            CnvPiano.ReleaseMouseCapture();
            Release(_curNoteNumber);
            _curNoteNumber = 0;
            e.Handled = true;
        }

        #endregion

        #region 触摸事件

        /// <summary>
        /// 当触摸屏开始时发生，播放触摸按下的音符
        /// </summary>
        private void cnvPiano_TouchDown(object sender, TouchEventArgs e)
        {
            //触摸屏按下时取消鼠标按下的相关事件
            CnvPiano.MouseLeftButtonDown -= cnvPiano_MouseLeftButtonDown;
            // The mouse handlers stay detached while touch is in use, so only the touch handlers
            // play notes until TouchUp reattaches them.
            CnvPiano.MouseLeftButtonUp -= cnvPiano_MouseLeftButtonUp;
            CnvPiano.MouseMove -= cnvPiano_MouseMove;
            // Clears the pressed look of every key, including keys under other fingers; the Play
            // call below reshades all notes in the touch map.
            ReleasePressKeys();
            CnvPiano.CaptureTouch(e.TouchDevice);
            var deviceid = e.TouchDevice.Id;
            // A device id already in the map still has a note recorded, so that note is stopped
            // before the new one replaces it.
            if (_lazyActiveTouchNoteNumbers.Value.Any(obj => obj.Key == deviceid) && _lazyActiveTouchNoteNumbers.Value.TryGetValue(deviceid, out var notenumber))//如果此设备id存在并且值不为0，表示触摸结束时将该音符停止
            {
                Release(notenumber);
            }
            var point = e.GetTouchPoint(CnvPiano).Position;
            notenumber = GetNoteNumber(point);
            // Records this finger's note, then plays every note in the map as one chord, so notes
            // of other fingers are sent again with the new one; a miss stores 0, which Play sends
            // as byte 0 and PressKey ignores.
            _lazyActiveTouchNoteNumbers.Value[deviceid] = notenumber;
            var lstNoteNumbers = _lazyActiveTouchNoteNumbers.Value.Values.ToList();
            if (lstNoteNumbers != null && lstNoteNumbers.Count > 0)
            {
                Play(lstNoteNumbers);
                lstNoteNumbers.Clear();
            }
            lstNoteNumbers = null;
            // Both values are shared, so a second finger's press overwrites what the first
            // finger's moves compare against.
            _touchCurNoteNumber = notenumber;
            _startPoint = point;
            e.Handled = true;
        }

        /// <summary>
        /// 当触摸屏滚动时发生，播放触摸屏滚动的音符
        /// </summary>
        private void cnvPiano_TouchMove(object sender, TouchEventArgs e)
        {
            // Recapturing on each move keeps this device's later moves and TouchUp routed to the
            // canvas.
            CnvPiano.CaptureTouch(e.TouchDevice);
            // The sender is CnvPiano, the only element these handlers are attached to, so
            // positions are in canvas coordinates.
            if (!(sender is Canvas canvas)) return;
            var point = e.GetTouchPoint(canvas).Position;
            if ((Math.Abs(point.X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance) || (Math.Abs(point.Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance))
            {
                int notenumber = GetNoteNumber(point);
                int ivalue = 0;
                var deviceid = e.TouchDevice.Id;
                // ivalue is this finger's previous note, or 0 for a device not in the map.
                if (_lazyActiveTouchNoteNumbers.Value.Any(obj => obj.Key == deviceid))
                {
                    ivalue = _lazyActiveTouchNoteNumbers.Value[deviceid];
                }
                // Leaving a key stops its note; 0 is skipped because it means no key was held.
                if ((notenumber != ivalue) && ivalue > 0)
                {
                    Release(ivalue);
                }

                // Still on the same key, so nothing more happens; this return also skips the
                // _startPoint update below, so the next move is measured from the older point.
                if (_lazyActiveTouchNoteNumbers.Value.Any(kv => kv.Key == deviceid && kv.Value == notenumber))
                {
                    return;
                }

                // Storing first replaces this finger's old note, so the ContainsValue check below
                // sees only notes that some finger still holds.
                _lazyActiveTouchNoteNumbers.Value[deviceid] = notenumber;
                // The last touch-started note is stopped only when no finger still holds it; for
                // example, fingers on 60 and 64 with 64 last: sliding the 60 finger to 62 releases
                // 60 above, leaves 64 sounding since the map still has it, and plays 62.
                if (notenumber != _touchCurNoteNumber)
                {
                    if (!_lazyActiveTouchNoteNumbers.Value.ContainsValue(_touchCurNoteNumber)) Release(_touchCurNoteNumber);
                    Play(notenumber);
                    _touchCurNoteNumber = notenumber;
                }
            }

            _startPoint = point;
            e.Handled = true;
        }

        /// <summary>
        /// 当触摸结束时发生，释放当前正在演奏的音符
        /// </summary>
        private void cnvPiano_TouchUp(object sender, TouchEventArgs e)
        {
            // Stops the note the map records for this device; a device not in the map leaves
            // notenumber at 0 and nothing is released here.
            CnvPiano.ReleaseTouchCapture(e.TouchDevice);
            var deviceid = e.TouchDevice.Id;
            var notenumber = 0;
            if (_lazyActiveTouchNoteNumbers.Value.Any(kv => kv.Key == e.TouchDevice.Id)
                    && _lazyActiveTouchNoteNumbers.Value.TryGetValue(e.TouchDevice.Id, out notenumber))
            {
                Release(notenumber);
            }

            // Also stops the last touch-started note when it is not this finger's note and no map
            // entry holds it, then resets it to 0.
            if (_touchCurNoteNumber > 0 && _touchCurNoteNumber != notenumber && !_lazyActiveTouchNoteNumbers.Value.ContainsValue(_touchCurNoteNumber))
            {
                Release(_touchCurNoteNumber);
                _touchCurNoteNumber = 0;
            }
            //最后移除触摸的集合数据
            _lazyActiveTouchNoteNumbers.Value.Remove(deviceid);

            //触摸结束时释放触摸按下的相关事件，开启鼠标按下的相关事件
            CnvPiano.MouseLeftButtonDown += cnvPiano_MouseLeftButtonDown;
            // The device's entry is removed only after both checks above, and each finger lift
            // reattaches the mouse handlers that TouchDown detached.
            CnvPiano.MouseLeftButtonUp += cnvPiano_MouseLeftButtonUp;
            CnvPiano.MouseMove += cnvPiano_MouseMove;
            e.Handled = true;
        }

        /// <summary>
        /// 获取某点对应的音符
        /// </summary>
        private int GetNoteNumber(Point pointObj)
        {
            // Returns 0 when the point hits no Border. WPF reports hits from the topmost visual
            // down, so where a black key (ZIndex 1) overlaps a white key its Border is found
            // first; the callback stops at the first Border, converts its Tag to the note and uses
            // 60 when the Tag is null.
            var notenumber = 0;
            PointHitTestParameters hitTestPara = new PointHitTestParameters(pointObj);
            VisualTreeHelper.HitTest(CnvPiano, null, htrObj =>
            {
                if (htrObj.VisualHit is Border border)
                {
                    notenumber = border.Tag == null ? 60 : Convert.ToInt32(border.Tag);
                    return HitTestResultBehavior.Stop;
                }
                return HitTestResultBehavior.Continue;
            }, hitTestPara);
            return notenumber;
        }

        #endregion

        /// <summary>
        /// 主类初始化
        /// </summary>
        private void Init()
        {
            // Takes ActualWidth unless it is NaN, then Width, then the work area width when Width
            // is also NaN, which is its default.
            this._pianowidth = (!double.IsNaN(this.ActualWidth) ? this.ActualWidth : this.Width);
            _pianowidth = double.IsNaN(_pianowidth) ? SystemParameters.WorkArea.Width : _pianowidth;
            CnvPiano.Width = _pianowidth;
            // The canvas and grid row 1 take the white-key height derived from this width, for
            // example 100 px for a 1040 px control showing 52 keys.
            CnvPiano.Height = WhiteKeyHeight;
            GrdPiano.RowDefinitions[1].Height = new GridLength(WhiteKeyHeight, GridUnitType.Pixel);
            CreatePianoKeys();
            // A VisualBrush draws the canvas as it renders, so the scroll bar background shows the
            // keyboard, pressed keys included.
            var scrollBarBgVisualBrush = new VisualBrush(CnvPiano);
            Resources["ScrollbarBackGroudBrush"] = scrollBarBgVisualBrush;//赋值Scrollbar背景色
            // The full 52-key view needs no scrolling, so the bar is disabled and its thumb spans
            // the width minus 100.
            SbMove.IsEnabled = false;
            Resources["ThumbWidth"] = SbMove.ActualWidth - (100);
        }

        /// <summary>
        /// 当白键绑定的IsShowNoteLetters属性发生变化时调用的事件
        /// </summary>
        private static void ShowLetter(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Returns when the value is unchanged; otherwise sets Visible or Hidden on each key in
            // PianoKeys, and the type filter limits this to PianoWhiteKey entries.
            if (e.NewValue == null || e.NewValue.Equals(e.OldValue)) return;
            var isShowLetter = (bool)e.NewValue;
            if (!(d is Piano piano) || piano.PianoKeys == null) return;
            var ucPianoWhites = piano.PianoKeys.Values.Where(ucCtrlObj => ucCtrlObj is PianoWhiteKey).ToList();
            if (ucPianoWhites != null && ucPianoWhites.Count > 0)
            {
                foreach (PianoWhiteKey pWhiteKey in ucPianoWhites)
                {
                    pWhiteKey.ShowLetter = isShowLetter ? Visibility.Visible : Visibility.Hidden;
                }
                ucPianoWhites.Clear();
            }
            ucPianoWhites = null;
        }
        #endregion

        #region 创建带有字母的白键和不带字母的黑键

        /// <summary>
        /// 创建钢琴键对象，依次创建白键和黑键
        /// </summary>
        private void CreatePianoKeys()
        {
            //先清空Canvas里的键和对应的Dictionary
            CnvPiano.Children.Clear();
            // Clearing both first lets the octave buttons rebuild all 88 keys at a new width;
            // Dictionary.Add would throw on a note already present.
            PianoKeys?.Clear();
            //最低音是A0，88个键，gNumber表示第几个音
            for (int gNumber = 21; gNumber <= 108; gNumber++)
            {
                // foreWhiteCount is how many white keys lie below this note and fixes the key's x
                // position; for 21 it is 0, so that key sits at x 0.
                int foreWhiteCount = GetForeWhiteKeyNumber(gNumber);
                if (Utils.IsWhitekey(gNumber))
                {
                    //白键
                    var whiteKey = new PianoWhiteKey(WhiteKeyWidth, WhiteKeyHeight)
                    {
                        WhiteKeyBorderTag = gNumber
                    };
                    // Multiples of 12 are the C keys and get a letter and octave number: 24 gives
                    // C with subscript 1, 36 gives C with no number, 48 gives c with no number, 60
                    // gives c with superscript 1, and 72, 84, 96 and 108 give superscripts 2 to 5.
                    if (gNumber % 12 == 0)
                    {
                        var number = string.Empty;
                        switch (gNumber)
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

                        whiteKey.Number = number;
                        if (gNumber < 48)
                        {
                            whiteKey.Letter = "C";
                            whiteKey.NumberBaselineAlignment = BaselineAlignment.Subscript;
                        }
                        else
                        {
                            whiteKey.Letter = "c";
                            whiteKey.NumberBaselineAlignment = BaselineAlignment.Superscript;
                        }
                        // C keys start with their label shown whatever IsShowNoteLetters holds;
                        // ShowLetter changes this only on a later property change.
                        whiteKey.ShowLetter = Visibility.Visible;
                    }

                    // Without a PianoWhiteKeyBrush resource the key falls back to plain white.
                    if (TryFindResource("PianoWhiteKeyBrush") == null)
                    {
                        whiteKey.WhiteKeyBrackground = Brushes.White;
                    }
                    else
                    {
                        whiteKey.WhiteKeyBrackground = (VisualBrush)TryFindResource("PianoWhiteKeyBrush");
                    }
                    CnvPiano.Children.Add(whiteKey);
                    // The left edge is foreWhiteCount key widths, for example 20 * 2 = 40 for the
                    // third white key at width 20.
                    Canvas.SetLeft(whiteKey, WhiteKeyWidth * foreWhiteCount + foreWhiteCount * KeyDistance);
                    Canvas.SetTop(whiteKey, 0);
                    PianoKeys.Add(gNumber, whiteKey);
                }
                else
                {
                    //黑键
                    var blackKey = new PianoBlackKey(BlackKeyWidth, BlackKeyHeight)
                    {
                        BlackKeyBorderTag = gNumber
                    };
                    // Without a PianoBlackKeyBrush resource the control's Background is set to
                    // black instead.
                    if (TryFindResource("PianoBlackKeyBrush") == null)
                    {
                        blackKey.Background = Brushes.Black;
                    }
                    else
                    {
                        blackKey.BlackKeyBrackground = (VisualBrush)TryFindResource("PianoBlackKeyBrush");
                    }
                    CnvPiano.Children.Add(blackKey);
                    // A black key is centred on the right edge of the white keys below it: with
                    // width 20 and black width 15, note 22 (one white key below) starts at 20 -
                    // 7.5 = 12.5 and spans 12.5 to 27.5.
                    Canvas.SetLeft(blackKey, WhiteKeyWidth * foreWhiteCount + (foreWhiteCount - 1) * KeyDistance + KeyDistance - BlackKeyWidth / 2); ;
                    Canvas.SetTop(blackKey, 0);
                    // ZIndex 1 draws black keys over the white keys they overlap and makes them
                    // the first hit in GetNoteNumber.
                    Panel.SetZIndex(blackKey, 1);
                    PianoKeys.Add(gNumber, blackKey);
                }
            }
            // Runs after every rebuild because the scroll range and step depend on _whiteKeyCount
            // and the key width it yields.
            SetMoveChange();        //设置滚动条的属性
        }

        /// <summary>
        /// 用于获取当前音符前白键数
        /// </summary>
        private static int GetForeWhiteKeyNumber(int value)
        {
            // Counts white keys below a note: 21 has none, 22 and 23 have only 21 below, and 108
            // has 51; other notes add octave (value / 12 - 2) times 7, the entry of
            // Utils.NoteNumberIndex for value % 12, and 2 for the two white keys below 24, whose
            // octave term is 0, so 60 gives 3 * 7 + NoteNumberIndex[0] + 2.
            switch (value)
            {
                case 21:
                    return 0;
                case 22:
                case 23:
                    return 1;
                case 108:
                    return 51;
                default:
                    return (value / 12 - 2) * KeysPerOctave + Utils.NoteNumberIndex[value % 12] + 2;
            }
        }

        /// <summary>
        /// 设置钢琴滚动条的属性
        /// </summary>
        private void SetMoveChange()
        {
            // Maximum is the width of the white keys that do not fit: at 21 keys on a 1040 px
            // control each key is about 49.5 px, so Maximum is 31 * 49.5 ≈ 1535, the overflow of
            // the 52-key strip.
            SbMove.Minimum = 0;
            SbMove.Maximum = (52 - _whiteKeyCount) * (WhiteKeyWidth + KeyDistance);
            SbMove.SmallChange = WhiteKeyWidth + (KeyDistance);
            // The narrower views start scrolled by whole keys, 16 in for 21 and 9 in for 35, while
            // the full view disables the bar; any other count leaves Value and IsEnabled as they
            // were.
            if (_whiteKeyCount == 21)
            {
                SbMove.Value = 16 * (WhiteKeyWidth + (KeyDistance));
                SbMove.IsEnabled = true;
            }
            if (_whiteKeyCount == 35)
            {
                SbMove.Value = 9 * (WhiteKeyWidth + KeyDistance);
                SbMove.IsEnabled = true;
            }
            if (_whiteKeyCount == 52)
            {
                SbMove.IsEnabled = false;
            }
        }

        /// <summary>
        /// Moves the keys with the scroll bar, whose value is how far the view has moved right.
        /// </summary>
        private void SbMove_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // A value of 320 sets X to -320, shifting the keys 320 px left.
            TfgTranslate.X = -e.NewValue;
        }

        /// <summary>
        /// 获取索引对应的音名字母
        /// </summary>
        private string GetLetter(int index)
        {
            // Returns an empty string when index is past the end of Utils.NoteLetters.
            var letter = string.Empty;
            if (index <= Utils.NoteLetters.Length - 1)
            {
                letter = Utils.NoteLetters[index];
            }
            return letter;
        }
        #endregion

        public void ReleaseAllKeys()
        {
            // Resets every key, pressed or not, to its normal brush and unpressed state; it
            // changes only the drawing and sends nothing to MidiPlayer.
            if (PianoKeys != null)
            {
                var ucctrolKeys = (from ucCtrlObj in PianoKeys.Values where ucCtrlObj is PianoBlackKey || ucCtrlObj is PianoWhiteKey select ucCtrlObj).ToList();
                if (ucctrolKeys != null && ucctrolKeys.Count > 0)
                {
                    foreach (UserControl ucCtrl in ucctrolKeys)
                    {
                        if (ucCtrl is PianoWhiteKey)
                        {
                            ((PianoWhiteKey)ucCtrl).WhiteKeyBrackground = (VisualBrush)TryFindResource("PianoWhiteKeyBrush");
                            ((PianoWhiteKey)ucCtrl).WhiteKeyIsPress = false;
                        }
                        else if (ucCtrl is PianoBlackKey)
                        {
                            ((PianoBlackKey)ucCtrl).BlackKeyBrackground = (VisualBrush)TryFindResource("PianoBlackKeyBrush");
                            ((PianoBlackKey)ucCtrl).BlackKeyIsPress = false;
                        }
                    }
                    ucctrolKeys.Clear();
                }
                ucctrolKeys = null;
            }
        }
        /// <summary>
        /// 松开按下去的音符
        /// </summary>
        public void ReleasePressKeys()
        {
            if (PianoKeys != null)
            {
                // Selects only keys whose pressed flag is set, as ShadeOneNote sets it from
                // PressKey, and restores their normal brush while any sound keeps playing; mouse
                // and touch presses and ShadeNotes call it before shading new keys.
                var ucctrolKeys = PianoKeys.Values.Where(ucCtrlObj => ucCtrlObj is PianoBlackKey && ((PianoBlackKey)ucCtrlObj).BlackKeyIsPress || ucCtrlObj is PianoWhiteKey && ((PianoWhiteKey)ucCtrlObj).WhiteKeyIsPress).ToList();
                if (ucctrolKeys != null && ucctrolKeys.Count > 0)
                {
                    foreach (UserControl ucCtrl in ucctrolKeys)
                    {
                        if (ucCtrl is PianoWhiteKey && ((PianoWhiteKey)ucCtrl).WhiteKeyIsPress)
                        {
                            ((PianoWhiteKey)ucCtrl).WhiteKeyBrackground = (VisualBrush)TryFindResource("PianoWhiteKeyBrush");
                            ((PianoWhiteKey)ucCtrl).WhiteKeyIsPress = false;
                        }
                        else if (ucCtrl is PianoBlackKey && ((PianoBlackKey)ucCtrl).BlackKeyIsPress)
                        {
                            ((PianoBlackKey)ucCtrl).BlackKeyBrackground = (VisualBrush)TryFindResource("PianoBlackKeyBrush");
                            ((PianoBlackKey)ucCtrl).BlackKeyIsPress = false;
                        }
                    }
                    ucctrolKeys.Clear();
                }
                ucctrolKeys = null;
            }
        }

        public void Free()
        {
            // Clears and drops the Beats list, then empties the key map, the touch map and the
            // canvas; Release and PressKey then ignore every note until CreatePianoKeys refills
            // the map, for example from an octave button.
            if (Beats != null)
            {
                Beats.Clear();
                Beats = null;
            }

            if (PianoKeys != null)
            {
                PianoKeys.Clear();
            }

            if (_lazyActiveTouchNoteNumbers != null && _lazyActiveTouchNoteNumbers.Value != null)
            {
                _lazyActiveTouchNoteNumbers.Value.Clear();
            }
            CnvPiano.Children.Clear();
        }

        /// <summary>
        /// ShadeNotes reads each entry as (notes, start, end): Item1 lists note numbers shaded
        /// while the integer play time lies between Item2 and Item3, both ends included.
        /// </summary>
        public List<Tuple<List<int>, int, int>> Beats
        {
            get { return (List<Tuple<List<int>, int, int>>)GetValue(BeatsProperty); }
            set { SetValue(BeatsProperty, value); }
        }

        public static readonly DependencyProperty BeatsProperty = DependencyProperty.Register(nameof(Beats), typeof(List<Tuple<List<int>, int, int>>), typeof(Piano), new PropertyMetadata(null));

        /// <summary>
        /// Each change runs ShadeNotes to show the Beats notes active at the new time.
        /// </summary>
        public static readonly DependencyProperty CurrentPlayTimeProperty = DependencyProperty.Register(nameof(CurrentPlayTime), typeof(double), typeof(Piano), new PropertyMetadata(0.0, ShadeNotes));

        public double CurrentPlayTime
        {
            get { return (double)GetValue(CurrentPlayTimeProperty); }
            set { SetValue(CurrentPlayTimeProperty, value); }
        }

        #region 播放，即带有声音的演奏

        /// <summary>
        /// 播放一个音符，同时按下钢琴上的对应琴键
        /// </summary>
        /// <param name="noteNumber"></param>
        private void Play(int noteNumber)
        {
            // Zero or below means no key was hit and is ignored; otherwise the note goes to
            // MidiPlayer as a byte with the values 120 and 0, and its key is shaded as pressed.
            if (noteNumber > 0)
            {
                MidiPlayer?.PlayToneWithSoundFont((byte)noteNumber, 120, 0);
                PressKey(noteNumber);
            }
        }

        /// <summary>
        /// 播放一组音符，同时按下钢琴上的对应琴键
        /// </summary>
        /// <param name="lstNoteNumbers"></param>
        private void Play(List<int> lstNoteNumbers)
        {
            // Sends the whole list in one call, then shades each key; entries of 0 are sent as
            // byte 0 but skipped by PressKey's range check.
            if (lstNoteNumbers == null || lstNoteNumbers.Count == 0) return;
            MidiPlayer?.PlayTonesWithSoundFont((from n in lstNoteNumbers select (byte)n).ToList(), 120, 0);
            lstNoteNumbers.ForEach(n =>
            {
                PressKey(n);
            });
        }

        /// <summary>
        /// 停止演奏一个音符，同时弹起钢琴上的对应琴键
        /// </summary>
        /// <param name="noteNumber"></param>
        private void Release(int noteNumber)
        {
            // The stop is sent before any check, so it goes out even when the key map is empty;
            // only then is a note whose index falls outside the map ignored.
            MidiPlayer?.ReleaseToneWithSoundFont((byte)noteNumber);
            if (PianoKeys == null) return;
            var noteIndex = noteNumber - 21;
            if (noteIndex < 0 || noteIndex >= PianoKeys.Count) return;
            var noteInterval = noteNumber % 12;
            var blnShowLetter = false;
            // Pitch classes 1, 3, 6, 8 and 10 are the black keys; both branches repaint with the
            // normal brush and clear the pressed flag.
            switch (noteInterval)
            {
                case 1:
                case 3:
                case 6:
                case 8:
                case 10:
                    ShadeOneNote(noteNumber, (VisualBrush)TryFindResource("PianoBlackKeyBrush"), blnShowLetter);        //黑键
                    break;
                default:
                    ShadeOneNote(noteNumber, (VisualBrush)TryFindResource("PianoWhiteKeyBrush"), blnShowLetter);        //白键换色
                    break;
            }
        }

        /// <summary>
        /// 按下钢琴上的对应琴键的效果
        /// </summary>
        /// <param name="noteNumber"></param>
        private void PressKey(int noteNumber)
        {
            // Picks a pressed brush by where the key's black neighbours are: black keys get one
            // brush, E and B (4, 11) have a black key only on their left, C and F (0, 5) only on
            // their right, D, G and A have both, 21 has none on its left so takes the right-side
            // brush, and 108, the top key, has its own brush.
            if (PianoKeys == null) return;
            var noteIndex = noteNumber - 21;
            if (noteIndex < 0 || noteIndex >= PianoKeys.Count) return;
            var noteInterval = noteNumber % 12;
            var blnShowLetter = true;
            if (noteNumber == 108)
            {
                ShadeOneNote(noteNumber, (VisualBrush)TryFindResource("LastPianoWhiteKeyDownBrush"), blnShowLetter);        //最高音
                return;
            }
            switch (noteInterval)
            {
                case 1:
                case 3:
                case 6:
                case 8:
                case 10:
                    ShadeOneNote(noteNumber, (VisualBrush)TryFindResource("PianoBlackKeyDownBrush"), blnShowLetter);   //黑键换色
                    break;

                default:
                    {
                        switch (noteInterval)
                        {
                            case 4:
                            case 11:
                                ShadeOneNote(noteNumber, (VisualBrush)TryFindResource("PianoWhiteKeyDownLeftBrush"), blnShowLetter);    //白键左侧半压下（不在白键中间按下音符换色）
                                break;

                            default:
                                {
                                    switch (noteInterval)
                                    {
                                        case 0:
                                        case 5:
                                            ShadeOneNote(noteNumber, (VisualBrush)TryFindResource("PianoWhiteKeyDownRightBrush"), blnShowLetter);   //白键右侧半压下（不在白键中间按下音符换色）
                                            break;
                                        case 9:
                                            if (noteNumber == 21)
                                            {
                                                ShadeOneNote(noteNumber, (VisualBrush)TryFindResource("PianoWhiteKeyDownRightBrush"), blnShowLetter);   //白键右侧半压下（不在白键中间按下音符换色）
                                            }
                                            else
                                            {
                                                ShadeOneNote(noteNumber, (VisualBrush)TryFindResource("PianoWhiteKeyDownBothBrush"), blnShowLetter);    //白键两边半压下（在白键中间按下音符换色）
                                            }
                                            break;
                                        default:
                                            ShadeOneNote(noteNumber, (VisualBrush)TryFindResource("PianoWhiteKeyDownBothBrush"), blnShowLetter);    //白键两边半压下（在白键中间按下音符换色）
                                            break;
                                    }
                                }
                                break;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 琴键按下效果实现，鉴于黑白及白键左中右不同多重情况进行分类处理
        /// </summary>
        /// <param name="noteNumber"></param>
        private void ShadeOneNote(int noteNumber, Brush brushObj, bool isPress)
        {
            // Does nothing for a note not in the map; otherwise sets the brush and the pressed
            // flag that ReleasePressKeys later filters on.
            if (PianoKeys != null && PianoKeys.Count > 0 && PianoKeys.ContainsKey(noteNumber))
            {
                if (PianoKeys[noteNumber] is PianoWhiteKey)
                {
                    ((PianoWhiteKey)PianoKeys[noteNumber]).WhiteKeyBrackground = brushObj;
                    ((PianoWhiteKey)PianoKeys[noteNumber]).WhiteKeyIsPress = isPress;
                }
                else if (PianoKeys[noteNumber] is PianoBlackKey)
                {
                    ((PianoBlackKey)PianoKeys[noteNumber]).BlackKeyBrackground = brushObj;
                    ((PianoBlackKey)PianoKeys[noteNumber]).BlackKeyIsPress = isPress;
                }
            }
        }
        #endregion

        /// <summary>
        /// 显示音符
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void ShadeNotes(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Returns when the time is unchanged; otherwise pressed keys are cleared first so
            // notes from the previous time are unshaded even when the new time matches no beat.
            if (e.NewValue == null || e.NewValue.Equals(e.OldValue)) return;
            var time = (double)e.NewValue;
            if (!(d is Piano pCtrl) || pCtrl.PianoKeys == null) return;
            //1.先释放所有按键对应的状态
            pCtrl.ReleasePressKeys();
            if (pCtrl.Beats == null || (pCtrl.Beats != null && pCtrl.Beats.Count == 0)) return;
            //2.如果有某个tickindex的notenumbers都和当前noteeditcontrol的value值的范围一致，表示此时按下按钮的效果
            var iTime = (int)time;
            // The time is truncated: 12.7 becomes 12, which matches a beat ([60, 64], 10, 12)
            // because both ends are inclusive, and PressKey then shades 60 and 64 without sound.
            var lstkeys = pCtrl.Beats.FindAll(b => iTime >= b.Item2 && iTime <= b.Item3);
            if (lstkeys == null || (lstkeys != null && lstkeys.Count == 0))
            {
                lstkeys = null;
                return;
            }
            // Notes of all matching beats are merged; a note in two overlapping beats is pressed
            // twice with the same result.
            var lstnotekeys = lstkeys.Select(b => b.Item1).SelectMany(n => n).ToList();
            if (lstnotekeys == null || (lstnotekeys != null && lstnotekeys.Count == 0))
            {
                lstkeys.Clear();
                lstkeys = null;
                lstnotekeys = null;
                return;
            }
            lstnotekeys.ForEach(n =>
            {
                pCtrl.PressKey(n);
            });
            lstkeys.Clear();
            lstkeys = null;
            lstnotekeys.Clear();
            lstnotekeys = null;
        }
    }
}

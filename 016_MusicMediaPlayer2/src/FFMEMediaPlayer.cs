/*
 * A WPF templated control that plays media through an FFME MediaElement taken from its template,
 * and exposes Source, AutoPlay and a read-only PlayStatus as dependency properties, plus play and
 * pause commands. The constructor checks the ffmpeg folder, points the FFME library at it, and
 * applies the template. OnApplyTemplate then finds the parts, binds the sliders and text to the
 * media element, and hands over to SetFFMEMediaPlayer, which subscribes to the element's changes
 * and opens Source. Every Open closes first and then polls until the close and any open in
 * progress have finished; _isClosing is the flag those waits share. Unloaded closes the media and
 * the next Loaded reopens Source.
 */
#nullable enable

using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using WpfFrame.Commands;
using Unosquare.FFME;

namespace Music.MediaPlayer2
{
    /// <summary>
    /// Only PART_FFMEMediaElement is required, because OnApplyTemplate throws without it; each of
    /// the other parts is null-checked and skipped when absent.
    /// </summary>
    [TemplatePart(Name = "PART_PlayButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_PauseButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_PositionText", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_PlayerProgressSlider", Type = typeof(RangeBase))]
    [TemplatePart(Name = "PART_VolumeSlider", Type = typeof(Slider))]
    [TemplatePart(Name = "PART_FFMEMediaElement", Type = typeof(Unosquare.FFME.MediaElement))]
    public class FFMEMediaPlayer : UserControl, INotifyPropertyChanged
    {
        //  播放器控件
        private Unosquare.FFME.MediaElement _ffmeMediaElement;
        //  播放按钮
        private ButtonBase _playButton;
        //   暂停按钮
        private ButtonBase _pauseButton;
        //  播放进度文本
        private TextBlock _positionText;
        //  进度条
        private RangeBase _playerProgressSlider;
        //  音量控件
        private Slider _volumeSlider;

        /// <summary>
        /// 音频来源依赖属性
        /// </summary>
        public static readonly DependencyProperty SourceProperty;
        /// <summary>
        /// 是否自动播放依赖属性
        /// </summary>
        public static readonly DependencyProperty AutoPlayProperty;
        /// <summary>
        /// 播放状态依赖属性键
        /// </summary>
        private static readonly DependencyPropertyKey PlayStatusKey;
        /// <summary>
        /// 是否显示控制面板依赖属性
        /// </summary>
        public static readonly DependencyProperty IsShowControlPanelProperty;
        /// <summary>
        /// 播放状态依赖属性
        /// </summary>
        public static readonly DependencyProperty PlayStatusProperty;
        /// <summary>
        /// 播放状态改变事件
        /// </summary>
        public event EventHandler? PlayStatusChanged;

        /// <summary>
        /// True while Close runs, so WaitForClose (used by Open and Loaded) can poll it and hold
        /// off opening until that close has finished.
        /// </summary>
        private bool _isClosing = false;

        /// <summary>
        /// Set when Unloaded closed the media, so Loaded opens Source again.
        /// </summary>
        private bool _closedOnUnload = false;

        private static bool CanDebug { get; set; }
        #region 依赖属性

        public Uri Source
        {
            get => (Uri)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        /// <summary>
        /// Does nothing until the template has supplied the media element; before that,
        /// SetFFMEMediaPlayer opens Source itself. A null new value closes the player and leaves it
        /// closed, and AutoPlay is checked only after the open has finished.
        /// </summary>
        private static async void SourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FFMEMediaPlayer player = d as FFMEMediaPlayer;
            if (player != null && player._ffmeMediaElement != null)
            {
                //  关闭播放器
                await player.Close();

                if (e.NewValue is Uri source)
                {
                    //  打开新的
                    await player.Open(source);

                    //  自动开始播放
                    if (player.AutoPlay)
                    {
                        await player._ffmeMediaElement.Play();
                    }
                }
            }
        }

        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        /// <summary>
        /// 播放状态
        /// </summary>
        public PlayStatus PlayStatus
        {
            get => (PlayStatus) GetValue(PlayStatusProperty);
            // Writes go through the private key, so only this class can change the status; outside
            // code can only read or bind it.
            private set => SetValue(PlayStatusKey, value);
        }

        /// <summary>
        /// WPF calls this only when the value really changes, so the commands are re-queried and
        /// PlayStatusChanged fires once per transition.
        /// </summary>
        private static void PlayStatusPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FFMEMediaPlayer player)
            {
                //  改变命令的可执行状态
                player.RaiseCommandsCanExecuteChanged();

                player.PlayStatusChanged?.Invoke(player, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 是否显示控制面板
        /// </summary>
        public bool IsShowControlPanel
        {
            get => (bool) GetValue(IsShowControlPanelProperty);
            set => SetValue(IsShowControlPanelProperty, value);
        }

        #endregion

        #region 播放状态属性

        /// <summary>
        /// 播放进度
        /// </summary>
        public TimeSpan Position
        {
            get => _ffmeMediaElement?.Position ?? TimeSpan.Zero;
            // The getter falls back to zero before the template is applied, but the setter uses
            // the element directly, so it needs the template applied first.
            set => _ffmeMediaElement.Position = value;
        }

        /// <summary>
        /// 有视频
        /// </summary>
        public bool HasVideo => _ffmeMediaElement?.HasVideo ?? false;

        /// <summary>
        /// 有音频
        /// </summary>
        public bool HasAudio => _ffmeMediaElement?.HasAudio ?? false;

        /// <summary>
        /// 已打开
        /// </summary>
        public bool IsOpened => _ffmeMediaElement?.IsOpen ?? false;

        /// <summary>
        /// 可暂停
        /// </summary>
        public bool CanPause => _ffmeMediaElement?.CanPause ?? false;

        /// <summary>
        /// 正在播放
        /// </summary>
        public bool IsPlaying => _ffmeMediaElement?.IsPlaying ?? false;

        /// <summary>
        /// 可快进
        /// </summary>
        public bool IsSeekable => _ffmeMediaElement?.IsSeekable ?? false;

        /// <summary>
        /// 播放步长
        /// </summary>
        public TimeSpan PositionStep => _ffmeMediaElement?.PositionStep ?? TimeSpan.Zero;

        /// <summary>
        /// 播放结尾
        /// </summary>
        public TimeSpan PlaybackEndTime => _ffmeMediaElement?.PlaybackEndTime ?? TimeSpan.Zero;

        /// <summary>
        /// 播放开始
        /// </summary>
        public TimeSpan PlaybackStartTime => _ffmeMediaElement?.PlaybackStartTime ?? TimeSpan.Zero;

        /// <summary>
        /// 音量
        /// </summary>
        public double Volume
        {
            // Both the getter and the setter need the media element, so Volume can only be used
            // after the template is applied.
            get => _ffmeMediaElement.Volume;
            set => _ffmeMediaElement.Volume = value;
        }

        #endregion

        #region 播放命令

        public DelegateCommand PlayCommand { get; }
        public DelegateCommand PauseCommand { get; }

        /// <summary>
        /// Called on every PlayStatus change so that controls bound to the commands, such as the
        /// play button, update their enabled state.
        /// </summary>
        private void RaiseCommandsCanExecuteChanged()
        {
            PlayCommand.RaiseCanExecuteChanged();
            PauseCommand.RaiseCanExecuteChanged();
        }

        #endregion

        static FFMEMediaPlayer()
        {
            //  注册音频来源依赖属性
            SourceProperty = DependencyProperty.Register(nameof(Source), typeof(Uri), typeof(FFMEMediaPlayer), new PropertyMetadata(null, SourcePropertyChanged));
            //  注册是否自动播放依赖属性
            AutoPlayProperty = DependencyProperty.Register(nameof(AutoPlay), typeof(bool), typeof(FFMEMediaPlayer), new PropertyMetadata(false));
            //  注册播放状态依赖属性
            PlayStatusKey = DependencyProperty.RegisterReadOnly(nameof(PlayStatus), typeof(PlayStatus), typeof(FFMEMediaPlayer), new PropertyMetadata(PlayStatus.Stopped, PlayStatusPropertyChanged));
            PlayStatusProperty = PlayStatusKey.DependencyProperty;
            //  注册是否显示控制面板依赖属性
            IsShowControlPanelProperty = DependencyProperty.Register(nameof(IsShowControlPanel), typeof(bool), typeof(FFMEMediaPlayer), new PropertyMetadata(true));

            // Makes WPF look up the default style keyed by this type instead of using the
            // UserControl style; that style supplies the template with the PART_ elements.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FFMEMediaPlayer), new FrameworkPropertyMetadata(typeof(FFMEMediaPlayer)));
        }

        /// <summary>
        /// The converter and formatter are shared by all bindings made in CreateBinding.
        /// </summary>
        private readonly TimeSpanToSecondsConverter _timeSpanToSecondsConverter = new TimeSpanToSecondsConverter();
        private readonly TimeSpanFormatter _timeSpanFormatter = new TimeSpanFormatter();
        public FFMEMediaPlayer()
        {
            // Play is enabled only when media is open and the status is Stopped or Paused, and
            // Pause only when the status is Playing; for example, once playing starts, Play turns
            // off and Pause turns on.
            PlayCommand = new DelegateCommand(async () => await Play(), () => IsOpened && (PlayStatus == PlayStatus.Stopped || PlayStatus == PlayStatus.Paused));
            PauseCommand = new DelegateCommand(async () => await Pause(), () => PlayStatus == PlayStatus.Playing);

            //  初始化 ffmpeg
            if (Library.FFmpegDirectory != string.Empty && !DesignerProperties.GetIsInDesignMode(this))
            {
                //    32位程序用x86的动态库, 64位用x64的动态库
                var dllPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, IntPtr.Size == 4 ? "ffmpeg\\x86" : "ffmpeg\\x64");
                // The check is skipped in the designer; at run time a missing folder throws from
                // the constructor, so the control cannot be created.
                if (!Directory.Exists(dllPath))
                {
                    throw new FileNotFoundException("ffmpeg组件文件夹未找到" + dllPath);
                }

                // Each listed file must exist in the chosen folder, and the first one missing
                // throws with its full path; the files are only checked for existence here, not
                // loaded.
                var deps = new[]
                {
                    "avcodec-58.dll",
                    "avdevice-58.dll",
                    "avfilter-7.dll",
                    "avformat-58.dll",
                    "avutil-56.dll",
                    "ffmpeg.exe",
                    "ffplay.exe",
                    "ffprobe.exe",
                    "postproc-55.dll",
                    "swresample-3.dll",
                    "swscale-5.dll"
                }.Select(v => Path.Combine(dllPath, v));

                foreach (var file in deps)
                {
                    if (!File.Exists(file))
                    {
                        throw new FileNotFoundException("ffmpeg组件文件未找到" + file);
                    }
                }

                // Set only after every check has passed, so a failed check leaves the library
                // directory as it was.
                Library.FFmpegDirectory = dllPath;
            }

            // Unloaded and Loaded work as a pair through _closedOnUnload, so media closed when the
            // control leaves the tree is reopened when it returns.
            Unloaded += FFMEMediaPlayer_Unloaded;
            Loaded += FFMEMediaPlayer_Loaded;

            UpdateDefaultStyle();

            // ApplyTemplate builds the template now and calls OnApplyTemplate, so when a default
            // style is found, the media element and bindings exist right after construction.
            ApplyTemplate();
        }

        /// <summary>
        /// The flag is set only when there is an element to close, so the first Loaded after
        /// construction does nothing, and the initial open happens in SetFFMEMediaPlayer.
        /// </summary>
        private async void FFMEMediaPlayer_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_ffmeMediaElement != null)
            {
                _closedOnUnload = true;
                await Close();
            }
        }

        private async void FFMEMediaPlayer_Loaded(object sender, RoutedEventArgs e)
        {
            if (_closedOnUnload && _ffmeMediaElement != null)
            {
                // Cleared before the await, so another Loaded raised during the wait does not
                // start a second reopen.
                _closedOnUnload = false;
                // The close started by Unloaded may still be running when the control comes back.
                await WaitForClose();
                // Reopens only when nothing else has opened the element in the meantime, for
                // example a Source change. AutoPlay is not applied here, so playback does not
                // restart by itself after a reload.
                if (Source != null && !_ffmeMediaElement.IsOpen && !_ffmeMediaElement.IsOpening)
                {
                    await Open(Source);
                }
            }
        }

        /// <summary>
        /// An async void override: WPF gets control back at the first await inside
        /// SetFFMEMediaPlayer, while the open continues. The missing-part exception is thrown
        /// before any await, so it reaches the caller of ApplyTemplate.
        /// </summary>
        public override async void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _ffmeMediaElement = GetTemplateChild("PART_FFMEMediaElement") as Unosquare.FFME.MediaElement;
            if (_ffmeMediaElement == null)
            {
                throw new ApplicationException("FFMEMediaPlayer 样式中缺少必须的元素 PART_FFMEMediaElement");
            }

            _playButton = GetTemplateChild("PART_PlayButton") as ButtonBase;
            _pauseButton = GetTemplateChild("PART_PauseButton") as ButtonBase;
            _positionText = GetTemplateChild("PART_PositionText") as TextBlock;
            _playerProgressSlider = GetTemplateChild("PART_PlayerProgressSlider") as RangeBase;
            _volumeSlider = GetTemplateChild("PART_VolumeSlider") as Slider;

            if (_playButton != null)
            {
                // The play button goes through PlayCommand and is enabled by its CanExecute; the
                // pause button below uses a Click handler instead, so PauseCommand's CanExecute
                // does not disable it.
                _playButton.Command = PlayCommand;
            }
            if (_pauseButton != null)
            {
                _pauseButton.Click += _pauseButton_Click;
            }

            // The bindings are made before SetFFMEMediaPlayer opens Source, so the slider and text
            // follow the element from the first open.
            CreateBinding();

            await SetFFMEMediaPlayer();
        }

        private void CreateBinding()
        {
            if (_ffmeMediaElement == null)
            {
                throw new ApplicationException("模版缺少类型为 Unosquare.FFME.MediaElement 的必须元素 PART_FFMEMediaElement");
            }

            //  播放进度条绑定
            if (_playerProgressSlider != null)
            {
                var bindingIsEnabled = new Binding
                {
                    Path = new PropertyPath(nameof(_ffmeMediaElement.IsOpen)),
                    Source = _ffmeMediaElement,
                };
                // The progress slider is disabled whenever the element reports no open media.
                _playerProgressSlider.SetBinding(UIElement.IsEnabledProperty, bindingIsEnabled);

                var bindingStep = new Binding
                {
                    Path = new PropertyPath(nameof(_ffmeMediaElement.PositionStep)),
                    Source = _ffmeMediaElement,
                    Converter = _timeSpanToSecondsConverter
                };
                // Small and large changes share one PositionStep binding, so arrow keys and page
                // clicks move the slider by the same step.
                _playerProgressSlider.SetBinding(RangeBase.LargeChangeProperty, bindingStep);
                _playerProgressSlider.SetBinding(RangeBase.SmallChangeProperty, bindingStep);

                var bindingPlaybackEndTime = new Binding
                {
                    Path = new PropertyPath(nameof(_ffmeMediaElement.PlaybackEndTime)),
                    Source = _ffmeMediaElement,
                    Converter = _timeSpanToSecondsConverter
                };
                // Minimum and Maximum go through the same converter as Value, so all three are in
                // one unit and the slider covers start to end of playback.
                _playerProgressSlider.SetBinding(RangeBase.MaximumProperty, bindingPlaybackEndTime);

                var bindingPlaybackStartTime = new Binding
                {
                    Path = new PropertyPath(nameof(_ffmeMediaElement.PlaybackStartTime)),
                    Source = _ffmeMediaElement,
                    Converter = _timeSpanToSecondsConverter
                };
                _playerProgressSlider.SetBinding(RangeBase.MinimumProperty, bindingPlaybackStartTime);

                var bindingPosition = new Binding
                {
                    Path = new PropertyPath(nameof(_ffmeMediaElement.Position)),
                    Source = _ffmeMediaElement,
                    Converter = _timeSpanToSecondsConverter
                };

                // RangeBase.Value binds two-way by default in WPF, so dragging the slider sends
                // the value back through the converter into the element's Position.
                _playerProgressSlider.SetBinding(RangeBase.ValueProperty, bindingPosition);
            }

            //  播放时间文本绑定
            if (_positionText != null)
            {
                var binding = new Binding
                {
                    Path = new PropertyPath(nameof(_ffmeMediaElement.Position)),
                    Source = _ffmeMediaElement,
                    Converter = _timeSpanFormatter
                };

                // The text is one-way and is formatted from Position each time the element reports
                // a change.
                _positionText.SetBinding(TextBlock.TextProperty, binding);
            }

            if (_volumeSlider != null)
            {
                var bindingValue = new Binding
                {
                    Path = new PropertyPath(nameof(_ffmeMediaElement.Volume)),
                    Source = _ffmeMediaElement,
                    //  双向绑定,用户改变音量
                    Mode = BindingMode.TwoWay
                };
                // Two-way, so moving the slider sets the element's Volume, and volume changes made
                // elsewhere move the slider.
                _volumeSlider.SetBinding(RangeBase.ValueProperty, bindingValue);

                var bindingTooltip = new Binding
                {
                    Path = new PropertyPath(nameof(_ffmeMediaElement.Volume)),
                    Source = _ffmeMediaElement,
                    //  音量改变时工具提示更新
                    Mode = BindingMode.OneWay
                };
                // The tooltip shows the raw Volume value without a converter.
                _volumeSlider.SetBinding(ToolTipProperty, bindingTooltip);
            }
        }

        /// <summary>
        /// Order matters: handlers are attached before the first Open so that the open's own state
        /// changes update PlayStatus and the wrapper properties.
        /// </summary>
        private async Task SetFFMEMediaPlayer()
        {
            //  每次接收到消息时发生
            _ffmeMediaElement.MessageLogged += (s, e) => 
            {
            };


            //  打开之前发生
            _ffmeMediaElement.MediaOpening += (s, e) =>
            {
                //  如果是wmv格式
                if (e.Info.MediaSource.EndsWith(".wmv", StringComparison.OrdinalIgnoreCase))
                {
                    // Applies only to sources ending in .wmv, compared case-insensitively; it
                    // changes the renderer's audio sync and the stream's time-sync option before
                    // the media opens.
                    _ffmeMediaElement.RendererOptions.AudioDisableSync = true;
                    e.Options.IsTimeSyncDisabled = false;
                }
            };

            //  打开结束 或 播放状态改变
            _ffmeMediaElement.WhenChanged(() =>
            {
                if (_ffmeMediaElement.IsOpen)
                {
                    // Open and playing or changing gives Playing; open otherwise gives Paused,
                    // including media that has ended but is still open; not open gives Stopped.
                    PlayStatus = _ffmeMediaElement.IsPlaying || _ffmeMediaElement.IsChanging ? PlayStatus.Playing : PlayStatus.Paused;
                }
                else
                {
                    PlayStatus = PlayStatus.Stopped;
                }
            }, nameof(_ffmeMediaElement.IsOpen), nameof(_ffmeMediaElement.IsPlaying), nameof(_ffmeMediaElement.IsChanging));

            // Relays each element change as PropertyChanged under the wrapper's name; IsOpen is
            // renamed to IsOpened, and Volume has no relay here.
            _ffmeMediaElement.WhenChanged(() => OnPropertyChanged(nameof(HasVideo)), nameof(_ffmeMediaElement.HasVideo));
            _ffmeMediaElement.WhenChanged(() => OnPropertyChanged(nameof(HasAudio)), nameof(_ffmeMediaElement.HasAudio));
            _ffmeMediaElement.WhenChanged(() => OnPropertyChanged(nameof(IsOpened)), nameof(_ffmeMediaElement.IsOpen));
            _ffmeMediaElement.WhenChanged(() => OnPropertyChanged(nameof(CanPause)), nameof(_ffmeMediaElement.CanPause));
            _ffmeMediaElement.WhenChanged(() => OnPropertyChanged(nameof(IsPlaying)), nameof(_ffmeMediaElement.IsPlaying));
            _ffmeMediaElement.WhenChanged(() => OnPropertyChanged(nameof(IsSeekable)), nameof(_ffmeMediaElement.IsSeekable));
            _ffmeMediaElement.WhenChanged(() => OnPropertyChanged(nameof(PositionStep)), nameof(_ffmeMediaElement.PositionStep));
            _ffmeMediaElement.WhenChanged(() => OnPropertyChanged(nameof(Position)), nameof(_ffmeMediaElement.Position));
            _ffmeMediaElement.WhenChanged(() => OnPropertyChanged(nameof(PlaybackEndTime)), nameof(_ffmeMediaElement.PlaybackEndTime));
            _ffmeMediaElement.WhenChanged(() => OnPropertyChanged(nameof(PlaybackStartTime)), nameof(_ffmeMediaElement.PlaybackStartTime));


            // Manual puts playback under this control's Play and Pause calls instead of the
            // element's own loaded behavior.
            _ffmeMediaElement.LoadedBehavior = Unosquare.FFME.Common.MediaPlaybackState.Manual;

            // Opens Source on template application; later changes go through
            // SourcePropertyChanged, and reloads go through the Loaded handler.
            if (Source != null)
            {
                await Open(Source);

                if (AutoPlay)
                {
                    await _ffmeMediaElement.Play();
                }
            }
        }

        private async void _pauseButton_Click(object sender, RoutedEventArgs e)
        {
            // Calls the element directly, without the PlayStatus check that PauseCommand uses.
            await _ffmeMediaElement.Pause();
        }

        #region 命令方法

        /// <summary>
        /// 暂停
        /// </summary>
        public async Task Pause()
        {
            // Needs the media element; PauseCommand runs this.
            await _ffmeMediaElement.Pause();
        }

        /// <summary>
        /// 播放
        /// </summary>
        private async Task Play()
        {
            //  未打开
            if (!_ffmeMediaElement.IsOpen || _ffmeMediaElement.HasMediaEnded)
            {
                // Ended media is closed before it is reopened, so the next Play starts again from
                // the beginning of Source.
                if (_ffmeMediaElement.HasMediaEnded)
                {
                    await Close();
                }

                //  打开
                await Open(Source);
            }

            await _ffmeMediaElement.Play();
        }

        /// <summary>
        /// 打开指定文件
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public async Task Open(Uri uri)
        {
            if (_ffmeMediaElement != null)
            {
                await Close();

                await WaitForClose();

                if (_ffmeMediaElement.IsOpening)
                {
                    await WaitForOpen();
                }

                await _ffmeMediaElement.Open(uri);

                await WaitForOpen();
            }
        }

        private async Task WaitForClose()
        {
            // Polls every 100 ms with await, so the UI thread stays free; there is no timeout, and
            // the loop lasts until Close clears the flag.
            while (_isClosing)
            {
                await Task.Delay(100);
            }
        }

        private async Task WaitForOpen()
        {
            // The same polling on the element's IsOpening, also without a timeout.
            while (_ffmeMediaElement.IsOpening)
            {
                await Task.Delay(100);
            }
        }

        public async Task Close()
        {
            if (_ffmeMediaElement != null)
            {
                // Set before any await so that WaitForClose callers see the close at once; the
                // finally block clears it even when the element's Close throws.
                _isClosing = true;

                try
                {
                    //  正在关闭中
                    if (_ffmeMediaElement.IsClosing)
                    {
                        //  等待关闭完成
                        await WaitForFfmeMediaElementClose();

                        // A close already running on the element is waited for and not issued a
                        // second time.
                        return;
                    }
                    //  是否已打开
                    if (_ffmeMediaElement.IsOpen)
                    {
                        //  关闭
                        await _ffmeMediaElement.Close();

                        //  等待关闭完成
                        await WaitForFfmeMediaElementClose();
                    }
                }
                finally
                {
                    _isClosing = false;
                }
            }
        }

        private async Task WaitForFfmeMediaElementClose()
        {
            // Polls the element's own IsClosing every 100 ms until its close has finished.
            while (_ffmeMediaElement.IsClosing)
            {
                await Task.Delay(100);
            }
        }


        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the name only when none is given; every caller in this class
        /// passes an explicit name.
        /// </summary>
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}

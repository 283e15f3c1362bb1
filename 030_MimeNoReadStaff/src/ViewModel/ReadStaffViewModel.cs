using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Music.Audio2;
using Music.Audio2.Controls;
using Music.AudioBase;
using Music.Common;
using Music.Exceptions;
using Music.MusicXml.FeatureExtract;
using Music.MusicXml.Knowledge;
using Music.MusicXml.Model;
using Prism.Common;
using Prism.Regions;
using Unity;
using WpfFrame.Commands;

namespace MimeNo.ReadStaff.ViewModel
{
    /// <summary>
    /// Defines the <see cref="ReadStaffViewModel" />
    /// </summary>
    public class ReadStaffViewModel : BeatScorePlayerViewModel, INavigationAware
    {
        /// <summary>
        /// Defines the _isPitch
        /// </summary>
        private bool _isPitch;

        /// <summary>
        /// Defines the _isToneGroup
        /// </summary>
        private bool _isToneGroup;

        /// <summary>
        /// Defines the _selectMusicElement
        /// </summary>
        private MusicElement _selectMusicElement;

        /// <summary>
        /// Defines the <see cref="AudioPlayerViewModel" />
        /// </summary>
        private AudioPlayerViewModel _audioPlayerViewModel = new AudioPlayerViewModel();

        /// <summary>
        /// Gets or sets the AudioPlayerViewModel
        /// </summary>
        public AudioPlayerViewModel AudioPlayerViewModel
        {
            get => _audioPlayerViewModel;
            private set
            {
                if (Equals(_audioPlayerViewModel, value))
                {
                    return;
                }

                _audioPlayerViewModel = value;
                OnPropertyChanged(nameof(AudioPlayerViewModel));
            }
        }

        /// <summary>
        /// Defines the _pianoFile
        /// </summary>
        private string _pianoFile;

        /// <summary>
        /// Defines the _curMusicElements
        /// </summary>
        private List<MusicElement> _curMusicElements;

        /// <summary>
        /// Defines the _allMusicElements
        /// </summary>
        private List<MusicElement> _allMusicElements;

        /// <summary>
        /// Defines the _isPlay
        /// </summary>
        private bool _isPlay;

        /// <summary>
        /// Defines the _loadCommand
        /// </summary>
        private DelegateCommand _loadCommand;

        /// <summary>
        /// Defines the _unloadCommand
        /// </summary>
        private DelegateCommand _unloadCommand;

        /// <summary>
        /// Defines the _playExampleCommand
        /// </summary>
        private DelegateCommand<string> _playExampleCommand;

        /// <summary>
        /// Defines the _wavePlayer
        /// </summary>
        private WaveEventPlayer _wavePlayer;

        /// <summary>
        /// Defines the _drumFile
        /// </summary>
        private string _drumFile;

        /// <summary>
        /// Gets or sets a value indicating whether IsPitch
        /// </summary>
        public bool IsPitch
        {
            get => _isPitch;
            set
            {
                _isPitch = value;
                OnPropertyChanged(nameof(IsPitch));

                if (_isPitch)
                {
                    // Single tones are identified by an empty DrumPath, while the tone-group
                    // filter uses the IsToneGroup flag. Setting either flag to false leaves the
                    // current list unchanged.
                    CurMusicElements = AllMusicElements.Where(t => string.IsNullOrEmpty(t.DrumPath)).ToList();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsToneGroup
        /// </summary>
        public bool IsToneGroup
        {
            get => _isToneGroup;
            set
            {
                _isToneGroup = value;
                OnPropertyChanged(nameof(IsToneGroup));

                if (_isToneGroup)
                {
                    CurMusicElements = AllMusicElements.Where(t => t.IsToneGroup).ToList();
                }
            }
        }

        /// <summary>
        /// Gets or sets the PianoFile
        /// </summary>
        public string PianoFile
        {
            get => _pianoFile;
            set
            {
                if (string.Equals(_pianoFile, value, StringComparison.Ordinal))
                {
                    return;
                }

                _pianoFile = value;
                OnPropertyChanged(nameof(PianoFile));
            }
        }

        /// <summary>
        /// Gets or sets the SelectMusicElement
        /// </summary>
        public MusicElement SelectMusicElement
        {
            get => _selectMusicElement;
            set
            {
                if (Equals(_selectMusicElement, value))
                {
                    return;
                }

                // Playback is stopped before switching, so audio from the previous item does not
                // continue under the new one.
                StopBeatAndAudio();
                _wavePlayer?.Stop();

                _selectMusicElement = value;
                OnPropertyChanged(nameof(SelectMusicElement));
                // A null selection leaves Score, Tempo, PianoFile and DrumFile as they were.
                if (_selectMusicElement == null)
                {
                    return;
                }

                Score = _selectMusicElement.Score;
                // An element made from a blank pitch has no score and keeps the current tempo.
                AudioPlayer.Tempo = _selectMusicElement.Score?.Tempo ?? AudioPlayer.Tempo;

                // Only one of DrumFile or PianoFile is updated here. The other keeps the value
                // from the last item of that kind.
                if (_selectMusicElement.IsToneGroup)
                {
                    LoadDrumFile(_selectMusicElement.DrumPath);
                }
                else
                {
                    PianoFile = _selectMusicElement.Text;
                }
            }
        }

        /// <summary>
        /// Gets or sets the CurMusicElements
        /// </summary>
        public List<MusicElement> CurMusicElements
        {
            get => _curMusicElements;
            set
            {
                _curMusicElements = value;
                OnPropertyChanged(nameof(CurMusicElements));
                // Replacing the list always selects its first item. An empty or null list selects
                // null, and that still stops any playback.
                SelectMusicElement = _curMusicElements?.FirstOrDefault();
            }
        }

        /// <summary>
        /// Gets or sets the AllMusicElements
        /// </summary>
        public List<MusicElement> AllMusicElements
        {
            get => _allMusicElements;
            set
            {
                // This compares by reference, so a new list with the same items is still assigned
                // and raises the change notification.
                if (Equals(AllMusicElements, value))
                {
                    return;
                }

                _allMusicElements = value;
                OnPropertyChanged(nameof(AllMusicElements));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsPlay
        /// </summary>
        public bool IsPlay
        {
            get => _isPlay;
            set
            {
                if (_isPlay == value)
                {
                    return;
                }

                _isPlay = value;
                OnPropertyChanged(nameof(IsPlay));
            }
        }

        /// <summary>
        /// Gets or sets the LoadCommand
        /// </summary>
        public DelegateCommand LoadCommand
        {
            get => _loadCommand;
            set
            {
                if (Equals(_loadCommand, value))
                {
                    return;
                }

                _loadCommand = value;
                OnPropertyChanged(nameof(LoadCommand));
            }
        }

        /// <summary>
        /// Gets or sets the UnloadCommand
        /// </summary>
        public DelegateCommand UnloadCommand
        {
            get => _unloadCommand;
            set
            {
                if (Equals(_unloadCommand, value))
                {
                    return;
                }

                _unloadCommand = value;
                OnPropertyChanged(nameof(UnloadCommand));
            }
        }

        /// <summary>
        /// Gets or sets the PlayExampleCommand
        /// </summary>
        public DelegateCommand<string> PlayExampleCommand
        {
            get => _playExampleCommand;
            set
            {
                if (Equals(PlayExampleCommand, value))
                {
                    return;
                }

                _playExampleCommand = value;
                OnPropertyChanged(nameof(PlayExampleCommand));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadStaffViewModel"/> class.
        /// </summary>
        [InjectionConstructor]
        public ReadStaffViewModel()
        {
            // The audio player view model drives the same ScorePlayer instance, so its controls
            // act on the score being shown.
            AudioPlayerViewModel.AudioPlayer = ScorePlayer;

            // Beat and prepared-beat playback start disabled on this screen.
            IsPreparedBeatEnable = false;
            IsBeatEnable = false;

            LoadCommand = new DelegateCommand(Load);
            UnloadCommand = new DelegateCommand(Unload);
            PlayExampleCommand = new DelegateCommand<string>(PlayExample);
        }

        private async void Load()
        {
            
        }

        /// <summary>
        /// The Unload
        /// </summary>
        private void Unload()
        {
            // This stops the same two players as switching items does.
            StopBeatAndAudio();
            _wavePlayer?.Stop();
        }

        /// <summary>
        /// The LoadMusicElements
        /// </summary>
        /// <param name="files">The files<see cref="List{string}"/></param>
        public void LoadMusicElements(List<string> files)
        {
            // The list must be reset before the loaders run, because both of them append to it.
            // Single tones are added before tone groups.
            AllMusicElements = new List<MusicElement>();
            LoadToneElements(files);
            LoadToneGroupElements(files);
            // The IsPitch setter has no equality check, so this always refilters to single tones
            // and selects the first one, even when IsPitch was already true.
            IsPitch = true;
        }

        /// <summary>
        /// The LoadToneGroupElements
        /// </summary>
        /// <param name="files">The files<see cref="IEnumerable{string}"/></param>
        private void LoadToneGroupElements(IEnumerable<string> files)
        {
            // Files whose names start with "1" belong to tone groups. Single-tone audio files
            // start with "0".
            var toneGroups = files.Where(t => Path.GetFileName(t).StartsWith("1")).ToArray();
            var drumFiles = toneGroups.Where(t => t.EndsWith("drum", StringComparison.OrdinalIgnoreCase)).ToArray();
            var scoreFiles = toneGroups
                .Where(t => t.EndsWith("xml", StringComparison.OrdinalIgnoreCase) ||
                            t.EndsWith("staff", StringComparison.OrdinalIgnoreCase)).ToArray();
            var audioFiles = toneGroups.Where(t => t.EndsWith("wav", StringComparison.OrdinalIgnoreCase)).ToArray();

            foreach (var drumFile in drumFiles)
            {
                var index = drumFile.LastIndexOf(".", StringComparison.Ordinal);
                // A score or wav file pairs with a drum file when both match up to and including
                // the drum file's last dot. For example, "1a.drum" has its last dot at index 2, so
                // "1a.xml" and "1a.wav" both match the prefix "1a.".
                var xmlFile = scoreFiles.FirstOrDefault(t => t.StartsWith(drumFile.Substring(0, index + 1), StringComparison.Ordinal));
                var wavFile = audioFiles.FirstOrDefault(t => t.StartsWith(drumFile.Substring(0, index + 1), StringComparison.Ordinal));
                if (string.IsNullOrEmpty(xmlFile))
                {
                    continue;
                }

                var score = Score.FromXmlFile(xmlFile, "", true);
                var me = new MusicElement(wavFile, drumFile, "", null, score, true);
                AllMusicElements.Add(me);
            }
        }

        /// <summary>
        /// The LoadToneElements
        /// </summary>
        /// <param name="files">The files<see cref="IEnumerable{string}"/></param>
        private void LoadToneElements(IEnumerable<string> files)
        {
            // Only the first .txt file is read. If there is none, GetPitches receives null,
            // File.Exists returns false, and no single tones are loaded.
            var pitches = GetPitches(files.FirstOrDefault(t => t.EndsWith("txt", StringComparison.OrdinalIgnoreCase)));
            var toneAudioFiles = files.Where(t => Path.GetFileName(t).StartsWith("0")).ToArray();
            // The i-th pitch is paired with the i-th file whose name starts with "0", so the order
            // of the files list matters. Pitches beyond the number of such files get an empty
            // audio path.
            for (var i = 0; i < pitches.Length; i++)
            {
                var audioFile = string.Empty;
                if (i < toneAudioFiles.Length)
                {
                    audioFile = toneAudioFiles[i];
                }

                var me = new MusicElement(audioFile, "", pitches[i], GetSingNames(pitches[i]), CreateScore(pitches[i]), false);
                AllMusicElements.Add(me);
            }
        }

        /// <summary>
        /// The GetPitches
        /// </summary>
        /// <param name="toneFile">The toneFile<see cref="string"/></param>
        /// <returns>The <see cref="string[]"/></returns>
        private static string[] GetPitches(string toneFile)
        {
            // This also covers a null path, which File.Exists reports as missing.
            if (!File.Exists(toneFile))
            {
                return new string[0];
            }

            return File.ReadAllText(toneFile).Split(',');
        }

        /// <summary>
        /// The GetSingNames
        /// </summary>
        /// <param name="tones">The tones<see cref="string"/></param>
        /// <returns>The <see cref="string"/></returns>
        private static string GetSingNames(string tones)
        {
            var sing = string.Empty;
            // Pitch text shorter than three characters, such as the empty entry after a trailing
            // comma, gives no name. The character at index 2 picks the accidental prefix: '2'
            // gives "升", '3' gives "降", and anything else gives none. Split in GetPitches does
            // not trim, so a space or line break after a comma shifts these positions.
            if (tones.Length < 3)
            {
                return sing;
            }

            switch (tones[2])
            {
                case '2':
                    sing += "升";
                    break;
                case '3':
                    sing += "降";
                    break;
            }

            // The character at index 1 is looked up in BaseKnowledge.StepsList. If it is not
            // found, no step name is added, and the result may be empty or hold only the
            // accidental.
            var index = BaseKnowledge.StepsList.IndexOf(tones[1]);
            if (index != -1)
            {
                sing += Constant.LazyLstSingNames2.Value[index];
            }


            return sing;
        }

        /// <summary>
        /// 根据音符列生成乐谱
        /// </summary>
        /// <param name="tone">The tone <see cref="string"/></param>
        /// <returns>The <see cref="Score"/></returns>
        public static Score CreateScore(string tone)
        {
            // A blank pitch produces no score, so the element is created with a null Score.
            if (string.IsNullOrWhiteSpace(tone))
            {
                return null;
            }

            return ScoreGenerate.CreateScore(tone.Split(',').ToList(), 0);
        }

        /// <summary>
        /// The PlayExample
        /// </summary>
        /// <param name="examplePath">The examplePath<see cref="string"/></param>
        private void PlayExample(string examplePath)
        {
            // Score and beat playback are stopped before the example starts, so they do not
            // overlap. One WaveEventPlayer is created once and reused for every example.
            StopBeatAndAudio();
            try
            {
                _wavePlayer?.Stop();
                if (_wavePlayer == null)
                {
                    _wavePlayer = new WaveEventPlayer();
                }

                _wavePlayer.AudioFile = examplePath;
                _wavePlayer.Play();
            }
            catch (Exception ex)
            {
                // Any failure to play is rethrown as a message meant for the user, with the
                // original exception kept as the inner exception.
                throw new FriendlyMessageException("声音播放设备异常.", ex);
            }
        }

        /// <summary>
        /// Gets or sets the DrumFile
        /// </summary>
        public string DrumFile
        {
            get => _drumFile;
            set
            {
                if (string.Equals(_drumFile, value, StringComparison.Ordinal))
                {
                    return;
                }

                _drumFile = value;
                OnPropertyChanged(nameof(DrumFile));
            }
        }

        /// <summary>
        /// The LoadDrumFile
        /// </summary>
        /// <param name="drumFile">The drumFile<see cref="string"/></param>
        private void LoadDrumFile(string drumFile)
        {
            // A blank or missing path is ignored, so DrumFile keeps the previous drum file.
            if (string.IsNullOrWhiteSpace(drumFile) ||
                !File.Exists(drumFile))
            {
                return;
            }

            DrumFile = drumFile;
        }

        /// <summary>
        /// 导航到此页面是否重复使用当页面<br />
        /// 创建新实例或返回缓存实例
        /// </summary>
        /// <param name="navigationContext"> 视图基元</param>
        /// <returns></returns>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Navigation always reuses this instance, so the loaded elements and selection persist
            // until new files arrive.
            return true;
        }

        /// <summary>
        /// 当离开页面时的回调函数
        /// </summary>
        /// <param name="navigationContext"> The navigationContext <see cref="NavigationContext"/></param>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// 当进入页面时的回调函数
        /// </summary>
        /// <param name="navigationContext"> The navigationContext <see cref="NavigationContext"/></param>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Only a List<string> under "Files" triggers loading. Any other value leaves the
            // previous elements in place.
            var files = navigationContext.Parameters["Files"] as List<string>;
            if (files != default)
            {
                LoadMusicElements(files);
            }
        }
    }
}

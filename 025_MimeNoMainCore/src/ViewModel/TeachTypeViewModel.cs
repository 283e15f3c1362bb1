/*
 * Drives a teaching-activity screen that lists a chapter's songs or song elements and presents the
 * selected element in a feature region. A LoadTeachTypeActivityCompositeEvent reaches
 * LoadChapterActivities, which builds a song list for the song-teaching and song-recording forms
 * or a flat element list for other forms. In local mode the lists come from subfolder names under
 * the chapter directory, and otherwise from CatalogClient. Setting CurrentSong loads that song's
 * elements and selects the first one. Setting CurrentSongElement collects its content files, by
 * listing a folder or downloading, and navigates the feature region to a view chosen by the
 * element's Feature. ShowExampleCommand plays the first example file in a dialog.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Music.Exceptions;
using Music.HttpClient2;
using Music.HttpClient2.Classroom;
using MimeNo.ClassTools;
using MimeNo.MainCore.CompositeEvents;
using MimeNo.MainCore.View;
using MimeNo.NumberMusic;
using MimeNo.StaffView;
using MimeNo.Utilities;
using MimeNo.Utilities.Enum;
using MimeNo.Utilities.Http;
using MimeNo.Utilities.Model;
using MimeNo.VideoPlayer;
using Prism.Events;
using Prism.Regions;
using Unity;
using WpfFrame;
using WpfFrame.Commands;
using WpfFrame.MessageBox;
using static MimeNo.MainCore.Common.Utils;
using static MimeNo.Utilities.Common.Utils;

namespace MimeNo.MainCore.ViewModel
{
    public class TeachTypeViewModel : NotificationObject, INavigationAware
    {
        private DelegateCommand showExampleCommand;

        public DelegateCommand ShowExampleCommand
        {
            get => showExampleCommand;
            private set
            {
                // Equals on the old and new command skips the change notification when the same
                // instance is assigned again, so bindings only refresh on a real change.
                if (Equals(showExampleCommand, value))
                {
                    return;
                }

                showExampleCommand = value;
                OnPropertyChanged(nameof(ShowExampleCommand));
            }
        }

        private DelegateCommand returnToMainViewCommand;

        public DelegateCommand ReturnToMainViewCommand
        {
            get => returnToMainViewCommand;
            private set
            {
                if (Equals(returnToMainViewCommand, value))
                {
                    return;
                }

                returnToMainViewCommand = value;
                OnPropertyChanged(nameof(ReturnToMainViewCommand));
            }
        }

        private void InitCommands()
        {
            // Built once from the constructor; both commands exist before any event can select an
            // element, which matters because the CurrentSongElement setter writes
            // ShowExampleCommand.IsActive.
            ReturnToMainViewCommand = new DelegateCommand(ReturnToMainView);

            // Starts inactive; the CurrentSongElement setter switches it on only when the selected
            // element has example files.
            ShowExampleCommand = new DelegateCommand(async () => await ShowExample()) { IsActive = false };
        }

        private readonly IRegionManager _regionManager;
        /// <summary>
        /// Supplies the region and view names used by every RequestNavigate call in this class.
        /// </summary>
        private readonly NavigationCatalog _navigationCatalog;

        /// <summary>
        /// Filled only for the song-teaching and song-recording forms; for other forms it keeps
        /// whatever it held before.
        /// </summary>
        private List<CatalogViewModel> songs;

        public List<CatalogViewModel> Songs
        {
            get => songs;
            set
            {
                if (Equals(Songs, value))
                {
                    return;
                }

                songs = value;
                OnPropertyChanged(nameof(Songs));
            }
        }

        private CatalogViewModel _currentSong;

        public CatalogViewModel CurrentSong
        {
            get => _currentSong;
            set
            {
                if (Equals(_currentSong, value))
                {
                    return;
                }

                _currentSong = value;
                // CurrentSongElementDirName depends on the song, so its notification is raised
                // together with CurrentSong.
                OnPropertyChanged(nameof(CurrentSongElementDirName));
                OnPropertyChanged(nameof(CurrentSong));
                if (_currentSong == null)
                {
                    return;
                }

                // The lookup is not awaited; the setter returns at once and the continuation
                // finishes the work later. Inside it, the CurrentSongElement assignment goes
                // through the dispatcher.
                GetSongElementsBySongAsync(_currentSong).ContinueWith(task =>
                {
                    if (task.IsFaulted)
                    {
                        // Clearing the element list first keeps the view from showing the previous
                        // song's elements while the error is reported.
                        SongElements = null;

                        // Only the first inner exception of the AggregateException is reported;
                        // any others are dropped.
                        Exception e = task.Exception?.InnerExceptions.FirstOrDefault();

                        Application.Current.Dispatcher.Invoke(async () =>
                        {
                            CurrentSongElement = null;
                            await ExceptionHandler.Default.HandleException(e);
                        });
                        // Marshalled to the dispatcher. The
                        // failure leaves the screen and returns to the main view after clearing
                        // the element list.
                        Application.Current.Dispatcher.Invoke(() => ReturnToMainView());
                        return;
                    }

                    // Unlike the list built when no song list is shown, song elements here must
                    // also have at least one content file id when loaded from the server. Elements
                    // without Child are skipped there; local elements are kept.
                    SongElements = task.Result.Where(t => t.Feature != FeatureTypeGroup.MelodyCreating)
                        .Where(t => User.Default.IsLocal || t.Child?.ContentFileIds.Any() == true)
                        .ToList();
                    // Assigning the first element runs the CurrentSongElement setter, which loads
                    // that element. An empty list yields null, and the setter then only disables
                    // the example command.
                    Application.Current.Dispatcher.Invoke(() => CurrentSongElement = SongElements.FirstOrDefault());
                });
            }
        }

        private List<CatalogViewModel> songElements;

        public List<CatalogViewModel> SongElements
        {
            get => songElements;
            set
            {
                if (Equals(SongElements, value))
                {
                    return;
                }

                songElements = value;
                OnPropertyChanged(nameof(SongElements));
            }
        }

        private CatalogViewModel _currentSongElement;

        /// <summary>
        /// Each assignment of a non-null element starts loading its content and recomputes whether
        /// examples are available.
        /// </summary>
        public CatalogViewModel CurrentSongElement
        {
            get => _currentSongElement;
            set
            {
                if (Equals(_currentSongElement, value))
                {
                    return;
                }

                // CurrentSongElementDirName reads this field, so it must be assigned before the
                // directory-based checks below run.
                _currentSongElement = value;
                OnPropertyChanged(nameof(CurrentSongElementDirName));
                OnPropertyChanged(nameof(CurrentSongElement));

                if (_currentSongElement == null)
                {
                    ShowExampleCommand.IsActive = false;
                    return;
                }

                // The load runs without being awaited. Its exceptions, including the "no teaching
                // resources" message and an unlisted feature, reach the handler only through this
                // OnlyOnFaulted continuation.
                LoadSongElement(_currentSongElement).ContinueWith(async t =>
                {
                    await ExceptionHandler.Default.HandleException(t.Exception?.InnerException);
                }, TaskContinuationOptions.OnlyOnFaulted);

                if (User.Default.IsLocal)
                {
                    // Local example files live in a fixed subfolder of the element directory. The
                    // command is enabled only if that folder exists and contains at least one
                    // file.
                    DirectoryInfo directoryInfo = new DirectoryInfo(Path.Combine(CurrentSongElementDirName, "AI教师"));
                    ShowExampleCommand.IsActive = directoryInfo.Exists &&
                                                  directoryInfo.EnumerateFiles().Any();
                }
                else
                {
                    // On the server path availability depends on the catalog's example file ids. A
                    // missing Child or an empty list both give a count of 0 and keep the command
                    // off.
                    ShowExampleCommand.IsActive = (_currentSongElement?.Child?.ExampleFileIds.Count ?? 0) != 0;
                }
            }
        }

        private bool isShowSongList;

        /// <summary>
        /// Becomes true only after GetSongs has returned a non-empty list, and false for forms that
        /// have no song level.
        /// </summary>
        public bool IsShowSongList
        {
            get => isShowSongList;
            private set
            {
                if (isShowSongList == value)
                {
                    return;
                }

                isShowSongList = value;
                OnPropertyChanged(nameof(IsShowSongList));
            }
        }

        private string teachFormIconPath;

        public string TeachFormIconPath
        {
            get => teachFormIconPath;
            private set
            {
                if (string.Equals(teachFormIconPath, value, StringComparison.Ordinal))
                {
                    return;
                }

                teachFormIconPath = value;
                OnPropertyChanged(nameof(TeachFormIconPath));
            }
        }

        /// <summary>
        /// Set from the chapter's BaseDir and the teach type's name when an activity loads; every
        /// local path in this class is built under it.
        /// </summary>
        private string _teachTypeDir;

        /// <summary>
        /// Requires CurrentSongElement to be set. With a current song the path has three levels: a
        /// teach-type directory "Unit1", a song "SongA" and an element "Sing" give
        /// "Unit1/SongA/Sing". Without a song it is "Unit1/Sing".
        /// </summary>
        private string CurrentSongElementDirName
        {
            get
            {
                if (CurrentSong != null)
                {
                    return Path.Combine(_teachTypeDir, CurrentSong.Name, CurrentSongElement.Name);
                }

                return Path.Combine(_teachTypeDir, CurrentSongElement.Name);
            }
        }

        /// <summary>
        /// Starts true and is reset to true on every element load. Only the tone-creating callback
        /// changes it, using Setting.ToneCreatingCanUseWhiteboard.
        /// </summary>
        private bool _canUseWhiteboard = true;

        public bool CanUseWhiteboard
        {
            get => _canUseWhiteboard;
            set
            {
                if (_canUseWhiteboard == value)
                {
                    return;
                }

                _canUseWhiteboard = value;
                OnPropertyChanged(nameof(CanUseWhiteboard));
            }
        }

        [InjectionConstructor]
        public TeachTypeViewModel(IRegionManager regionManager, IEventAggregator eventAggregator,
            NavigationCatalog navigationCatalog)
        {
            // Unity calls this constructor because of [InjectionConstructor].
            _regionManager = regionManager;
            _navigationCatalog = navigationCatalog;

            InitCommands();

            // The teach type arrives through this event and not through navigation parameters,
            // which is why OnNavigatedTo is empty.
            eventAggregator.GetEvent<LoadTeachTypeActivityCompositeEvent>()
                .Subscribe(LoadChapterActivities);
        }

        private void ReturnToMainView()
        {
            // Leaving for the main view also runs OnNavigatedFrom, which empties the feature
            // region.
            _regionManager.RequestNavigate(_navigationCatalog.MainRegion, "MainView");
        }

        private async Task ShowExample()
        {
            // The example folder is created if missing, so downloads have a target even on first
            // use.
            string dirPath = Path.Combine(CurrentSongElementDirName, "AI教师").CreateAndGetDataDirectory();
            List<string> lstFiles;

            if (User.Default.IsLocal)
            {
                // Local mode plays whatever files already sit in the folder. The server path
                // downloads the element's example ids into that same folder.
                lstFiles = dirPath.GetFiles();
            }
            else
            {
                lstFiles = CurrentSongElement.Child?.ExampleFileIds;
                lstFiles = await DownloadFiles(dirPath, lstFiles);
            }


            // DownloadFiles returns an empty list for null or empty ids, so a missing Child ends
            // in this message as well.
            if (lstFiles == null || lstFiles.Count == 0)
            {
                throw new FriendlyMessageException("文件下载失败！");
            }

            MediaPlayerWindow mediaPlayerWindow = new MediaPlayerWindow();
            // The player is hosted inside a custom message box. CloseAction lets the player close
            // that box itself.
            MessageBoxViewModel messageBoxViewModel = MessageBoxManager.Default.ShowCustomizeMessageBox(mediaPlayerWindow);

            mediaPlayerWindow.CloseAction = () => MessageBoxManager.Default.CloseMessageBox(messageBoxViewModel);
            // Only the first file is opened, and only once the window has loaded. With two example
            // files, the second is never played.
            mediaPlayerWindow.Loaded += (s, e) => { mediaPlayerWindow.OpenFile(lstFiles[0]); };
            // The command's task stays pending until the dialog closes.
            await messageBoxViewModel.WaitMessageBoxClose();
        }

        /// <summary>
        /// 加载章节活动单元
        /// </summary>
        /// <param name="teachType">章节活动</param>
        private async void LoadChapterActivities(TeachType teachType)
        {
            // The method is async void, so this catch is the only place its failures are handled.
            // That includes the empty-list exception from GetSongs and any catalog errors.
            try
            {
                TeachFormIconPath = TeachFormImages.Value[teachType.TeachForm];
                // Must be set before GetSongs and the element lookups, because their local paths
                // and CurrentSongElementDirName are built from it.
                _teachTypeDir = Path.Combine(Chapter.Default.BaseDir, teachType.Name);
                if (teachType.TeachForm == TeachForm.SongTeaching || teachType.TeachForm == TeachForm.SongRecording)
                {
                    // GetSongs either returns a non-empty list or throws, so First cannot fail
                    // here and IsShowSongList always ends up true on this path.
                    Songs = await GetSongs(teachType);
                    // Assigning the song starts that song's element lookup before the list
                    // visibility flag is updated.
                    CurrentSong = Songs.First();
                    IsShowSongList = Songs.Any();
                    return;
                }

                IsShowSongList = false;

                var songElements = await GetSongElementsByTeachTypeAsync(teachType);
                // MelodyCreating elements are dropped here too. Unlike the song path, elements are
                // not filtered for content file ids.
                SongElements = songElements.Where(t => t.Feature != FeatureTypeGroup.MelodyCreating).ToList();
                // Selecting the first element triggers its load through the CurrentSongElement
                // setter.
                CurrentSongElement = SongElements?.FirstOrDefault();
            }
            catch (Exception e)
            {
                await ExceptionHandler.Default.HandleException(e);
            }
        }

        /// <summary>
        /// 根据指定的教学类型获取所有歌曲
        /// </summary>
        /// <param name="teachType">教学类型</param>
        /// <returns>歌曲列表</returns>
        private async Task<List<CatalogViewModel>> GetSongs(TeachType teachType)
        {
            List<CatalogViewModel> songs = new List<CatalogViewModel>();

            if (User.Default.IsLocal)
            {
                // Local songs carry only a folder name and no Id. GetSongElementsBySongAsync
                // therefore skips its Id check in local mode.
                var songDirNames = _teachTypeDir.GetSubDirNames();
                songs.AddRange(songDirNames.Select(song => new CatalogViewModel { Name = song }));
            }
            else
            {
                // The waiting box is shown only for the server request and is closed in finally on
                // both success and failure.
                MessageBoxViewModel messageBoxViewModel = MessageBoxManager.Default.ShowWaitingMessageBox(
                    "正在加载数据,请稍候...", string.Empty, false);

                try
                {
                    songs = (await CatalogClient.Default.GetCatalogAsync(teachType.Id)).Select(v => new CatalogViewModel(v))
                        .ToList();
                }
                catch (Exception)
                {
                    // A failed request leaves the screen before the exception is rethrown. The
                    // rethrown exception is reported by LoadChapterActivities' catch.
                    ReturnToMainView();
                    throw;
                }
                finally
                {
                    MessageBoxManager.Default.CloseMessageBox(messageBoxViewModel);
                }
            }

            if (songs.Any())
            {
                return songs;
            }

            // Both an empty local folder and an empty server catalog end here.
            throw new FriendlyMessageException("数据加载失败!");
        }

        /// <summary>
        /// 根据歌曲获取对应的环节
        /// </summary>
        /// <param name="song">歌曲类型</param>
        /// <returns>歌曲对应的环节集合</returns>
        /// <exception cref="FriendlyMessageException">无歌曲对应</exception>
        /// <exception cref="FriendlyMessageException">歌曲编号错误</exception>
        [SuppressMessage("ReSharper", "AccessToDisposedClosure")]
        private async Task<List<CatalogViewModel>> GetSongElementsBySongAsync(CatalogViewModel song)
        {
            if (song == null)
            {
                // The first argument is the message text and the second a detail string.
                throw new FriendlyMessageException("歌曲错误.", "Song 不能为 null.");
            }

            // In local mode songs are built from folder names only, with no Id set, so this check
            // applies to server songs only.
            if (!User.Default.IsLocal && string.IsNullOrWhiteSpace(song.Id))
            {
                throw new FriendlyMessageException("歌曲编号错误.", "song.Id 不能为空.");
            }

            var songElements = new List<CatalogViewModel>();

            if (User.Default.IsLocal)
            {
                // Local elements are the subfolders of the song folder, for example "Unit1/SongA".
                var songElementNames = Path.Combine(_teachTypeDir, song.Name).GetSubDirNames();
                songElements.AddRange(songElementNames.Select(element => new CatalogViewModel { Name = element }));
            }
            else
            {
                // Unlike GetSongs there is no catch here. The caller's continuation in the
                // CurrentSong setter clears the list, reports the error and returns to the main
                // view.
                MessageBoxViewModel messageBoxViewModel = MessageBoxManager.Default.ShowWaitingMessageBox(
                    "正在加载数据,请稍候...", string.Empty, false);

                try
                {
                    var catalogues = await CatalogClient.Default.GetCatalogAsync(song.Id);
                    songElements = catalogues.Select(t => new CatalogViewModel(t)).ToList();
                }
                finally
                {
                    MessageBoxManager.Default.CloseMessageBox(messageBoxViewModel);
                }
            }

            // Elements are ordered by Feature enum value. OrderBy is stable, so elements sharing a
            // feature keep their source order.
            return songElements.OrderBy(t => t.Feature).ToList();
        }

        /// <summary>
        /// 根据教学类型获取所有环节
        /// </summary>
        /// <param name="teachType">教学类型</param>
        /// <returns>环节列表</returns>
        [SuppressMessage("ReSharper", "AccessToDisposedClosure")]
        private async Task<List<CatalogViewModel>> GetSongElementsByTeachTypeAsync(TeachType teachType)
        {
            List<CatalogViewModel> songElements = new List<CatalogViewModel>();

            if (User.Default.IsLocal)
            {
                // Without a song level the elements are the teach-type directory's own subfolders.
                var songElementNames = _teachTypeDir.GetSubDirNames();
                songElements.AddRange(songElementNames.Select(element => new CatalogViewModel { Name = element }));
            }
            else
            {
                MessageBoxViewModel messageBoxViewModel = MessageBoxManager.Default.ShowWaitingMessageBox(
                    "正在加载数据,请稍候...", string.Empty, false);

                try
                {
                    var catalogues = await CatalogClient.Default.GetCatalogAsync(teachType.Id);
                    songElements = catalogues.Select(t => new CatalogViewModel(t)).ToList();
                }
                catch (Exception)
                {
                    // A failed request returns to the main view before rethrowing, as GetSongs
                    // does.
                    ReturnToMainView();
                    throw;
                }
                finally
                {
                    MessageBoxManager.Default.CloseMessageBox(messageBoxViewModel);
                }
            }

            // Sorted the same way as song elements, so both paths list features in the same order.
            return songElements.OrderBy(t => t.Feature).ToList();
        }

        /// <summary>
        /// 加载指定目录下的环节单元资源
        /// </summary>
        private async Task LoadSongElement(CatalogViewModel catalogViewModel)
        {
            // A null element does nothing. The setter has already returned early for null, so this
            // only guards other callers.
            if (catalogViewModel == null)
            {
                return;
            }

            // Resets the flag so a whiteboard setting from a previous tone-creating element does
            // not carry over.
            CanUseWhiteboard = true;
            // 将当前的歌曲保存到章节中
            Chapter.Default.SongName = CurrentSong == null ? string.Empty : _currentSong.Name;

            // Content files for an element are stored in a fixed subfolder of its directory, which
            // is created if missing.
            string targetFolder = Path.Combine(CurrentSongElementDirName, "内容").CreateAndGetDataDirectory();

            // Local mode lists existing files. Server mode downloads the element's content ids
            // into the folder and uses the returned file names.
            var files = User.Default.IsLocal ? targetFolder.GetFiles() :
                await DownloadFiles(targetFolder, catalogViewModel.Child?.ContentFileIds);
            // A null, missing or empty id list comes back as an empty list from DownloadFiles, so
            // it is reported here as missing resources.
            if (files == null || files.Count == 0)
            {
                throw new FriendlyMessageException("无教学资源.");
            }

            // Everything before this step only collects files; the feature decides which view gets
            // them.
            ShowSongElementByFeature(catalogViewModel, files, targetFolder);
        }

        private void ShowSongElementByFeature(CatalogViewModel catalogViewModel, List<string> files, string targetFolder)
        {
            // Each case navigates the feature region to one view. Cases that pass files[0] use
            // only the first file, and LoadSongElement guarantees at least one.
            switch (catalogViewModel.Feature)
            {
                case FeatureTypeGroup.SheetMusic:
                    ShowReadStaff(files);
                    break;
                case FeatureTypeGroup.Singing:
                case FeatureTypeGroup.Performance:
                    // One file is opened directly and several are handed over as their folder.
                    // With files.Count 3, the path becomes targetFolder and isFile is false.
                    bool hasOnlyOneFile = files.Count == 1;
                    string path = hasOnlyOneFile ? files[0] : targetFolder;
                    ShowAudioVideo(path, hasOnlyOneFile);
                    break;
                case FeatureTypeGroup.MusicAppreciation:
                case FeatureTypeGroup.MusicReview:
                    ShowMusicalForm(files, true);
                    break;
                case FeatureTypeGroup.MusicKnowledge:
                    ShowMusicalForm(files);
                    break;
                case FeatureTypeGroup.ToneCreating:
                case FeatureTypeGroup.RhythmCreating:
                case FeatureTypeGroup.Pulse:
                case FeatureTypeGroup.SpeedCreating:
                    // These features receive the folder rather than the file list.
                    ShowPpt(targetFolder);
                    break;
                case FeatureTypeGroup.MelodyCreating:
                    ShowLyricCreate(files[0]);
                    break;
                case FeatureTypeGroup.NumberCreating:
                    ShowNumber(files[0]);
                    break;
                case FeatureTypeGroup.StaffAsToneCreating:
                    ShowStaffAsToneCreating(files[0], FeatureTypeGroup.StaffAsToneCreating);
                    break;
                case FeatureTypeGroup.StaffAsRhythmCreating:
                    ShowRhythmCreate(files[0]);
                    break;
                case FeatureTypeGroup.Polyphony:
                    ShowAudioVideo(files[0], true);
                    break;
                case FeatureTypeGroup.CreateAccompany:
                    ShowStaff(files[0], FeatureTypeGroup.CreateAccompany);
                    break;
                // None navigates nothing and leaves the feature region as it is.
                case FeatureTypeGroup.None:
                    break;
                default:
                    // Any feature not listed throws. The exception surfaces through the fault
                    // continuation in the CurrentSongElement setter.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void ShowPpt(string targetFolder)
        {
            NavigationParameters parameters = new NavigationParameters();

            // Values are passed to the target view under fixed keys: "Folder", "Files",
            // "FileNames", "FilePath" and "CallBack".
            parameters.Add("Folder", targetFolder);

            _regionManager.RequestNavigate(_navigationCatalog.FeaturePresentRegion, _navigationCatalog.ImageViewer,
                NavigationCallback, parameters);
        }

        private void ShowReadStaff(List<string> files)
        {
            NavigationParameters parameters = new NavigationParameters();

            parameters.Add("Files", files);

            _regionManager.RequestNavigate(_navigationCatalog.FeaturePresentRegion, _navigationCatalog.ReadStaffView,
                NavigationCallback, parameters);
        }

        private void ShowMusicalForm(List<string> fileNames, bool isMultiFile = false)
        {
            NavigationParameters parameters = new NavigationParameters();

            parameters.Add("FileNames", fileNames);
            // Set to true for appreciation and review and left false for music knowledge.
            parameters.Add("IsMultiFile", isMultiFile);

            _regionManager.RequestNavigate(_navigationCatalog.FeaturePresentRegion, _navigationCatalog.MusicalFormView,
                NavigationCallback, parameters);
        }

        private void ShowRhythmCreate(string filePath)
        {
            NavigationParameters parameters = new NavigationParameters();

            parameters.Add("FilePath", filePath);
            // Whether speed and beat can be changed comes from Setting values at the moment of
            // navigation.
            parameters.Add("CanChangeSpeed", Setting.RhythmCreatingCanChangeSpeed);
            parameters.Add("CanBeat", Setting.RhythmCreatingCanBeat);

            _regionManager.RequestNavigate(_navigationCatalog.FeaturePresentRegion, _navigationCatalog.DrumMachineView,
                NavigationCallback, parameters);
        }

        private void ShowStaffAsToneCreating(string filePath, FeatureTypeGroup ftg)
        {
            // The views receive this callback through navigation parameters. Any null check
            // happens inside it, and CanUseWhiteboard is changed from within it.
            Action<ClassTeaching> callBack = classTeaching =>
            {
                // Runs when the callback is invoked, not at navigation time. It sets the
                // whiteboard flag on this view model and the permission flags on the supplied
                // view.
                CanUseWhiteboard = Setting.ToneCreatingCanUseWhiteboard;
                classTeaching.CanChangeInstrument = Setting.ToneCreatingCanChangeInstrument;
                classTeaching.CanChangeKeySig = Setting.ToneCreatingCanChangeKeySig;
                classTeaching.IsShowChangeTempoButton = Setting.ToneCreatingCanChangeSpeed;
                classTeaching.CanDragNote = Setting.ToneCreatingCanDragNote;
                classTeaching.CanSave = Setting.ToneCreatingCanSave;
                // The permission flags are applied before the file is opened. IsAccompany is set
                // after opening and is false here, because the only caller passes
                // StaffAsToneCreating.
                classTeaching.OpenFile(filePath);
                classTeaching.IsAccompany = ftg == FeatureTypeGroup.CreateAccompany;
            };

            // The action is handed over under the "CallBack" key. Whatever invokes it supplies the
            // ClassTeaching instance.
            NavigationParameters parameters = new NavigationParameters { { "CallBack", callBack } };

            _regionManager.RequestNavigate(_navigationCatalog.FeaturePresentRegion, _navigationCatalog.ClassTeaching,
                NavigationCallback, parameters);
        }

        private void ShowStaff(string filePath, FeatureTypeGroup ftg)
        {
            Action<ClassTeaching> callBack = classTeaching =>
            {
                // A null view is turned into a user-facing message and not a
                // NullReferenceException.
                if (classTeaching == null)
                {
                    throw new FriendlyMessageException("教学模块加载失败.");
                }

                classTeaching.OpenFile(filePath);
                // Its only caller passes CreateAccompany, so IsAccompany ends up true.
                classTeaching.IsAccompany = ftg == FeatureTypeGroup.CreateAccompany;
            };

            NavigationParameters parameters = new NavigationParameters { { "CallBack", callBack } };

            _regionManager.RequestNavigate(_navigationCatalog.FeaturePresentRegion, _navigationCatalog.ClassTeaching,
                NavigationCallback, parameters);
        }

        private void ShowLyricCreate(string filePath)
        {
            Action<Staff> callBack = staff =>
            {
                if (staff == null)
                {
                    throw new FriendlyMessageException("教学模块加载失败.");
                }

                // The file is opened with the second argument set to true.
                staff.OpenFile(filePath, true);
            };

            NavigationParameters parameters = new NavigationParameters { { "CallBack", callBack } };

            _regionManager.RequestNavigate(_navigationCatalog.FeaturePresentRegion, _navigationCatalog.Staff,
                NavigationCallback, parameters);
        }

        private void ShowNumber(string filePath)
        {
            Action<NumberMusicPresent> callBack = numberMusicPresent =>
            {
                if (numberMusicPresent == null)
                {
                    throw new FriendlyMessageException("教学模块加载失败.");
                }

                numberMusicPresent.CanPlayBeat = Setting.MelodyCreatingCanBeat;
                numberMusicPresent.CanChangeSpeed = Setting.MelodyCreatingCanChangeSpeed;
                numberMusicPresent.ShowSaveButton = Setting.MelodyCreatingCanSave;

                // A blank path leaves the view open with the settings applied but no file loaded.
                if (!string.IsNullOrWhiteSpace(filePath))
                {
                    numberMusicPresent.OpenFile(filePath, true);
                }
            };

            NavigationParameters parameters = new NavigationParameters { { "CallBack", callBack } };

            _regionManager.RequestNavigate(_navigationCatalog.FeaturePresentRegion,
                _navigationCatalog.NumberMusicPresent,
                NavigationCallback, parameters);
        }

        private void ShowAudioVideo(string path, bool isFile)
        {
            Action<MediaPlayerPresent> callBack = mediaPlayerPresent =>
            {
                if (mediaPlayerPresent == null)
                {
                    throw new FriendlyMessageException("教学模块加载失败.");
                }

                if (!string.IsNullOrWhiteSpace(path))
                {
                    // The path may be a single file or a folder, as chosen in
                    // ShowSongElementByFeature.
                    mediaPlayerPresent.OpenFile(path);
                }
            };

            NavigationParameters parameters = new NavigationParameters { { "CallBack", callBack } };

            _regionManager.RequestNavigate(_navigationCatalog.FeaturePresentRegion,
                _navigationCatalog.MediaPlayerPresent,
                NavigationCallback, parameters);
        }

        private static async void NavigationCallback(NavigationResult navigationResult)
        {
            // Success is reported as a null Error. Only failed navigations go to the exception
            // handler.
            if (navigationResult.Error == null)
            {
                return;
            }

            await ExceptionHandler.Default.HandleException(navigationResult.Error);
        }

        private static async Task<List<string>> DownloadFiles(string targetFolder, List<string> fileIdList)
        {
            // Returns an empty list without showing any dialog, which callers then treat as a
            // missing or failed download.
            if (fileIdList == null || fileIdList.Count == 0)
            {
                return new List<string>();
            }

            var downloaderViewModel = new DownloaderViewModel(targetFolder, fileIdList);
            var downloaderView = new DownloaderView() { DataContext = downloaderViewModel };

            // The downloader view is shown as a custom message box and closed in finally, even if
            // StartDownload throws.
            var messageBoxViewModel = MessageBoxManager.Default.ShowCustomizeMessageBox(downloaderView);
            try
            {
                await downloaderViewModel.StartDownload();
                // The result is the downloader's list of downloaded file names, which callers
                // index into.
                return downloaderViewModel.DownloadedFileName;
            }
            finally
            {
                MessageBoxManager.Default.CloseMessageBox(messageBoxViewModel);
            }
        }

        /// <summary>
        /// 导航到此页面时
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Always true, so Prism reuses this view model instance for every navigation to this
            // view and keeps its event subscription.
            return true;
        }

        /// <summary>
        /// 离开此页面时
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Removes every view from the feature region when the page is left, so a feature view
            // does not remain after returning to the main view.
            _regionManager.Regions[_navigationCatalog.FeaturePresentRegion].RemoveAll();
        }

        /// <summary>
        /// Empty because data arrives through the LoadTeachTypeActivityCompositeEvent subscription.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }
    }
}

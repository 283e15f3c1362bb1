/*
 * Main view model for one chapter's teaching-type menu. On load it fills the teaching-type list,
 * either cached on the shared Chapter.Default or built from local subfolders or the remote
 * catalog. It filters the list to the allowed forms and moves the item named 聆听 to the front.
 * Opening a type swaps the application's skin resource dictionary, navigates the main region to
 * the teach-type view and publishes the chosen type on the event aggregator. Unloading drops the
 * list and chapter references, and Return and Exit navigate back or shut the application down.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Music.Exceptions;
using Prism.Events;
using Prism.Regions;
using Unity;
using WpfFrame;
using WpfFrame.Commands;
using WpfFrame.MessageBox;
using MimeNo.MainCore.CompositeEvents;
using System;
using Music.HttpClient2.Classroom;
using MimeNo.Utilities.Common;
using MimeNo.Utilities.Enum;
using MimeNo.Utilities.Model;

namespace MimeNo.MainCore.ViewModel
{
    /// <summary>
    /// 主页面视图模型
    /// </summary>
    public class MainViewModel : NotificationObject
    {
        #region 字段和构造函数

        /// <summary>
        /// 区域管理器
        /// </summary>
        private readonly IRegionManager _regionManager;

        /// <summary>
        /// 发布订阅模式事件
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// 导航目录
        /// </summary>
        private readonly NavigationCatalog _navigationCatalog;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="regionManager">区域管理器</param>
        /// <param name="eventAggregator">发布订阅模式管理器</param>
        /// <param name="navigationCatalog">导航目录</param>
        [InjectionConstructor]
        public MainViewModel(IRegionManager regionManager, IEventAggregator eventAggregator,
            NavigationCatalog navigationCatalog)
        {
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _navigationCatalog = navigationCatalog;
            // Loaded is asynchronous, so the command wraps it in an async lambda that awaits it;
            // an exception such as the empty-list one is raised inside that lambda.
            LoadedCommand = new DelegateCommand(async () => await Loaded());
            UnLoadedCommand = new DelegateCommand(UnLoaded);
            ReturnCommand = new DelegateCommand(Return);
            // Set here and again in Loaded, because UnLoaded sets it to null and a later Loaded
            // must restore it.
            CurrentChapter = Chapter.Default;
            OpenTeachTypeCommand = new DelegateCommand<TeachType>(OpenTeachType);
            ExitCommand = new DelegateCommand(async () => await Exit());
        }

        /// <summary>
        /// 打开教学类别
        /// </summary>
        /// <param name="teachType"></param>
        private void OpenTeachType(TeachType teachType)
        {
            var url = "/MimeNo.MainCore;component/Themes/Skin/{0}Style.xaml";
            string smallUrl;
            // Maps the form to a file name in the path template, so a listening type loads
            // ListenStyle.xaml from Themes/Skin.
            switch (teachType.TeachForm)
            {
                case TeachForm.聆听:
                    smallUrl = string.Format(url, "Listen");
                    break;
                case TeachForm.歌唱:
                    smallUrl = string.Format(url, "Sing");
                    break;
                case TeachForm.创作:
                    smallUrl = string.Format(url, "Create");
                    break;
                case TeachForm.知识:
                    smallUrl = string.Format(url, "Knowledge");
                    break;
                default:
                    smallUrl = url;
                    break;
            }
            url = smallUrl;
            // Loads the chosen resource dictionary from the assembly by its relative pack path
            // before any existing skin is removed.
            var dictionary = Application.LoadComponent(new Uri(url, UriKind.Relative)) as ResourceDictionary;
            var collection = Application.Current.Resources.MergedDictionaries;
            // Dictionaries with no Source get an empty path, so they never match and are kept;
            // only earlier skins from this Themes/Skin folder are selected.
            collection.Where(v => (v.Source != null ? v.Source.LocalPath : string.Empty)
                .Contains("MimeNo.MainCore;component/Themes/Skin"))
                .ToList().ForEach(v =>
                {
                    collection.Remove(v);
                });
            // Added after the removals, so only the newly chosen skin dictionary from this folder
            // remains merged.
            collection.Add(dictionary);
            _regionManager.RequestNavigate(_navigationCatalog.MainRegion, _navigationCatalog.TeachTypeView);
            // Publishes after requesting navigation, so the teach-type view can receive the
            // selected type through its subscription.
            _eventAggregator
                .GetEvent<LoadTeachTypeActivityCompositeEvent>()
                .Publish(teachType);
        }

        /// <summary>
        /// 加载完毕时
        /// </summary>
        private async Task Loaded()
        {
            CurrentChapter = Chapter.Default;
            // A null list and an empty list both count as not loaded, because the null check and
            // the zero fallback make the count 0.
            if ((Chapter.Default.TeachTypes?.Count ?? 0) == 0)
            {
                List<TeachType> tempItemList = new List<TeachType>();
                if (User.Default.IsLocal)
                {
                    // In local mode each subdirectory name under the chapter base directory
                    // becomes one teach type with only Name set.
                    foreach (var s in Utils.GetSubDirNames(Chapter.Default.BaseDir))
                    {
                        tempItemList.Add(new TeachType { Name = s });
                    }
                }
                else
                {
                    tempItemList = await GetChapterTeachTypes(Chapter.Default.Id);
                    foreach (var s in tempItemList)
                    {
                        // Called for every fetched type with the base directory and type name
                        // joined by a backslash; its return value is not used.
                        Utils.CreateAndGetDataDirectory(Chapter.Default.BaseDir + "\\" + s.Name);
                    }
                }

                // Keeps only the types whose form appears in Setting.AvailableTeachForm, so a
                // chapter with only disallowed forms ends up empty.
                tempItemList = tempItemList.Where(v => Setting.AvailableTeachForm.Exists(x => x == v.TeachForm))
                    .ToList();
                if (tempItemList.Any() == false)
                {
                    // An empty result stops loading with this message, and TeachTypes and the
                    // chapter cache are left unchanged.
                    throw new FriendlyMessageException("加载资源失败！");
                }
                // Moves the item named 聆听 to index 0; for example, [歌唱, 聆听, 知识] becomes [聆听, 歌唱,
                // 知识]. If no item has that name, the order is kept.
                var listenTeachType = tempItemList.FirstOrDefault(v => v.Name == @"聆听");
                if (listenTeachType != null)
                {
                    tempItemList.Remove(listenTeachType);
                    tempItemList.Insert(0, listenTeachType);
                }
                TeachTypes = tempItemList;
                // The same list reference is given to the view, the current chapter and
                // Chapter.Default, so a later load takes the else branch.
                CurrentChapter.TeachTypes = TeachTypes;
                Chapter.Default.TeachTypes = TeachTypes;
            }
            else
            {
                // Reuses the list already stored on the chapter without filtering or reordering it
                // again.
                TeachTypes = CurrentChapter.TeachTypes;
            }
        }

        /// <summary>
        /// 页面离开时
        /// </summary>
        private void UnLoaded()
        {
            if (TeachTypes != null)
            {
                // Clear empties the list object itself, so any other holder of this same reference
                // also sees it empty.
                TeachTypes.Clear();
                TeachTypes = null;
            }

            if (CurrentChapter != null)
            {
                CurrentChapter = null;
            }

            // Requests an immediate collection of all generations right after these references are
            // released.
            GC.Collect();
        }

        /// <summary>
        /// 异步获取章节对应的教学类别
        /// </summary>
        /// <param name="chapterId"></param>
        /// <returns></returns>
        private async Task<List<TeachType>> GetChapterTeachTypes(string chapterId)
        {
            // The waiting box is shown before the request, and the finally block closes it on
            // success and on failure.
            var waitingViewModel = MessageBoxManager.Default.ShowWaitingMessageBox("正在加载数据,请稍候...", "", false);
            try
            {
                return (await CatalogClient.Default.GetCatalogAsync(chapterId)).Select(v => new TeachType(v)).ToList();
            }
            catch (Exception)
            {
                // On a failed fetch it first navigates back to the classroom choice view and then
                // rethrows the original exception to Loaded.
                Return();
                throw;
            }
            finally
            {
                MessageBoxManager.Default.CloseMessageBox(waitingViewModel);
            }
        }

        /// <summary>
        /// 返回
        /// </summary>
        private void Return()
        {
            _regionManager.RequestNavigate(_navigationCatalog.MainRegion, _navigationCatalog.ChooseClsRoomView);
        }

        /// <summary>
        /// 退出
        /// </summary>
        private static async Task Exit()
        {
            // Shuts down only when the user confirms with OK; Cancel leaves the application
            // running.
            if (await MessageBoxManager.Default.ShowTextMessageBox(@"是否关闭程序？", MessageButtonTypes.OKCancel) ==
                MessageBoxResults.OK)
            {
                Application.Current.Shutdown();
            }
        }

        #endregion

        #region 属性及命令

        /// <summary>
        /// 加载命令
        /// </summary>
        public DelegateCommand LoadedCommand
        {
            get { return _loadedCommand; }
            set
            {
                // The equality guard skips the property-changed notification when the same command
                // instance is assigned again.
                if (Equals(_loadedCommand, value)) return;
                _loadedCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 离开命令
        /// </summary>
        public DelegateCommand UnLoadedCommand
        {
            get { return _unLoadedCommand; }
            set
            {
                if (Equals(_unLoadedCommand, value)) return;
                _unLoadedCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 返回命令
        /// </summary>
        public DelegateCommand ReturnCommand
        {
            get { return _returnCommand; }
            set
            {
                if (Equals(_returnCommand, value)) return;
                _returnCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 退出系统
        /// </summary>
        public DelegateCommand ExitCommand
        {
            get { return _exitCommand; }
            set
            {
                if (Equals(_exitCommand, value)) return;
                _exitCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 打开教学类型
        /// </summary>
        public DelegateCommand<TeachType> OpenTeachTypeCommand { get; }

        /// <summary>
        /// 当前章
        /// </summary>
        private Chapter CurrentChapter
        {
            get { return _currentChapter; }
            set
            {
                // Private, so the view cannot bind to it; the guard still prevents a repeated
                // notification when the same chapter is assigned again.
                if (Equals(_currentChapter, value)) return;
                _currentChapter = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// 教学类型清单
        /// </summary>
        public List<TeachType> TeachTypes
        {
            get { return _teachTypes; }
            private set
            {
                // List equality is by reference, so reassigning the same list raises no
                // notification, and changes to its contents are never announced.
                if (Equals(TeachTypes, value)) return;
                _teachTypes = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A fixed key exposed read-only for the view.
        /// </summary>
        public string HelpResourceId { get; } = "TEXTBOOK_SECTION";

        #endregion

        #region 私有字段

        private DelegateCommand _loadedCommand;
        private DelegateCommand _unLoadedCommand;
        private DelegateCommand _returnCommand;
        private DelegateCommand _exitCommand;
        /// <summary>
        /// Backing field for CurrentChapter; it is null between UnLoaded and the next Loaded.
        /// </summary>
        private Chapter _currentChapter;
        private List<TeachType> _teachTypes;

        #endregion
    }
}

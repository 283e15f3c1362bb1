/*
 * Provides a file picker that lets the user browse local folders or search cloud resources, and
 * returns the chosen file's path. ShowAsDialog hosts the control in a custom message box, sets
 * OpenAction and CancelAction to close it, and awaits the close. Local browsing goes from a chosen
 * file source through InitMenus and a breadcrumb (NavMenus). RefreshResources joins the breadcrumb
 * names onto the source path and GetLocalResources lists that folder. Cloud browsing fills grade,
 * book and chapter choices from a static cached list, then queries files off the UI thread. A
 * chosen cloud file is downloaded into a local cache first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using MahApps.Metro.Controls;
using MimeNo.ResourceSelect.Common;
using MimeNo.ResourceSelect.ViewModel;
using MimeNo.Utilities.Common;
using MimeNo.Utilities.Enum;
using MimeNo.Utilities.Model;
using Music.Common;
using Music.Common.Enums;
using Music.Common.Files;
using Music.Exceptions;
using Music.HttpClient2.Classroom;
using Music.HttpClient2.File;
using WpfFrame.Commands;
using WpfFrame.MessageBox;
using FileInfo = System.IO.FileInfo;

namespace MimeNo.ResourceSelect.View
{
    /// <summary>
    /// OpenResource.xaml 的交互逻辑
    /// </summary>
    public partial class OpenResource : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        //云端搜索存储的数据使用缓存 避免每次搜索都要调用接口
        private static List<CreateGrade> _listBaseSearch = null;

        /// <summary>
        /// Extensions with a leading dot, built from Filter; when this array is empty,
        /// GetLocalResources skips the extension check.
        /// </summary>
        private string[] _filters = new string[0];

        #region 属性

        /// <summary>
        /// Grade names for the cloud filter; IsSelectedNet fills it with "全部" (all) first, followed
        /// by the names from the cached list.
        /// </summary>
        private ObservableCollection<string> _grades = null;
        public ObservableCollection<string> Grades
        {
            get => _grades;
            set
            {
                if (Equals(Grades, value))
                {
                    return;
                }
                _grades = value; RaisePropertyChanged("Grades");
            }
        }

        private ObservableCollection<string> _books = null;
        public ObservableCollection<string> Books
        {
            get => _books;
            set
            {
                if (Equals(Books, value))
                {
                    return;
                }
                _books = value; RaisePropertyChanged("Books");
            }
        }

        private ObservableCollection<string> _chapters = null;
        public ObservableCollection<string> Chapters
        {
            get => _chapters;
            set
            {
                if (Equals(Chapters, value))
                {
                    return;
                }
                _chapters = value; RaisePropertyChanged("Chapters");
            }
        }

        private string _curGrade = null;
        public string CurrentGrade
        {
            get => _curGrade;
            set
            {
                // Null or empty values, such as a failed Find in IsSelectedNet, leave the grade
                // and book lists untouched, but the change notification below still fires.
                if (!string.IsNullOrEmpty(value) && _curGrade != value)
                {
                    _curGrade = value;
                    // The book list is rebuilt with "全部" first, followed by the books of the
                    // chosen grade, looked up by name in the cached list.
                    Books = new ObservableCollection<string>() { "全部" };
                    if (value != "全部")
                    {
                        foreach (string item in _listBaseSearch.Find(item => item.Name == value).Books
                            .Select(bk => bk.Name))
                        {
                            Books.Add(item);
                        }
                    }
                    Books = Books;
                    // Resets the book choice to "全部"; the CurrentBook setter then rebuilds
                    // Chapters, unless the book was already "全部".
                    CurrentBook = this.Books.FirstOrDefault();
                }

                RaisePropertyChanged("CurrentGrade");
            }
        }

        private string _currentBook = null;
        public string CurrentBook
        {
            get => _currentBook;
            set
            {
                if (!string.IsNullOrEmpty(value) && _currentBook != value)
                {
                    Chapters = new ObservableCollection<string>() { "全部" };
                    if (value != "全部")
                    {
                        // Chapters are looked up under the grade held in _curGrade, so
                        // CurrentGrade must be set before CurrentBook. A missing grade, book list
                        // or book leaves only "全部" in Chapters.
                        List<string> strUnits = _listBaseSearch.Find(item => item.Name == _curGrade)?.Books?
                            .Find(b => b.Name == value)?.Units;
                        if (strUnits != null)
                        {
                            foreach (string item in strUnits)
                            {
                                Chapters.Add(item);
                            }
                        }
                    }
                    Chapters = Chapters;
                    CurrentChapter = this.Chapters.FirstOrDefault();
                }
                // Unlike CurrentGrade, the value is stored even when it is null or empty; in that
                // case Chapters is left as it was.
                _currentBook = value;
                RaisePropertyChanged("CurrentBook");
            }
        }

        private string _strSearchText = null;
        public string SearchText
        {
            get => _strSearchText;
            set
            {
                if (string.Equals(_strSearchText, value, StringComparison.Ordinal))
                {
                    return;
                }
                _strSearchText = value; RaisePropertyChanged("SearchText");
            }
        }

        private string _currentChapter = null;
        public string CurrentChapter
        {
            get => _currentChapter;
            set
            {
                if (string.Equals(_currentChapter, value, StringComparison.Ordinal))
                {
                    return;
                }
                _currentChapter = value; RaisePropertyChanged("CurrentChapter");
            }
        }

        private string _filter = string.Empty;
        public string Filter
        {
            get => _filter;
            set
            {
                _filter = value;
                if (!string.IsNullOrWhiteSpace(_filter))
                {
                    // Filter is split on '|' and each part gets a leading dot so it matches
                    // FileInfo.Extension; for example, "pdf|docx" gives ".pdf" and ".docx". The
                    // later match is case-sensitive, and a blank Filter keeps the previous
                    // _filters.
                    _filters = _filter.Split('|').Select(item => item = "." + item).ToArray();
                }
                RaisePropertyChanged("Filter");
            }
        }

        private string _createTypeName = null;
        public string CreateTypeName
        {
            get => _createTypeName;
            set
            {
                if (string.Equals(_createTypeName, value, StringComparison.Ordinal))
                {
                    return;
                }
                _createTypeName = value;
                // CreateType is derived from this name, so both notifications are raised.
                RaisePropertyChanged("CreateType");
                RaisePropertyChanged("CreateTypeName");
            }
        }

        private FeatureTypeGroup CreateType
        {
            get
            {
                // When the name is not a FeatureTypeGroup member, TryParse leaves the enum's
                // default value.
                Enum.TryParse(CreateTypeName, out FeatureTypeGroup featureTypeGroup);
                return featureTypeGroup;
            }
        }

        private bool _isNetDirkSelect;
        public bool IsNetDirkSelect
        {
            get => _isNetDirkSelect;
            set
            {
                _isNetDirkSelect = value;
                // Turning the cloud option on reloads the grade, book and chapter choices and
                // starts a search; turning it off does nothing here.
                if (_isNetDirkSelect)
                {
                    IsSelectedNet();
                }
                RaisePropertyChanged("IsNetDirkSelect");
            }
        }

        /// <summary>
        /// Local sources for the computer view, rebuilt by InitMyComputer, including after each
        /// device change.
        /// </summary>
        private ObservableCollection<FileSource> _myFileSources;
        public ObservableCollection<FileSource> MyFileSources
        {
            get => _myFileSources;
            set
            {
                if (Equals(MyFileSources, value))
                {
                    return;
                }
                _myFileSources = value; RaisePropertyChanged("MyFileSources");
            }
        }

        private FileSource _curFileSource = null;
        public FileSource CurFileSource
        {
            get => _curFileSource;
            set
            {
                _curFileSource = value;
                // A non-null source resets the breadcrumb to its root and lists its folder through
                // InitMenus; the field is stored first because InitMenus reads _curFileSource.
                if (value != null)
                {
                    InitMenus();
                }
                RaisePropertyChanged("CurFileSource");
            }
        }

        /// <summary>
        /// The current listing: either a local folder from GetLocalResources or cloud results from
        /// GetCloudResources.
        /// </summary>
        private ObservableCollection<MyResource> _myResources;
        public ObservableCollection<MyResource> MyResources
        {
            get => _myResources;
            set
            {
                if (Equals(MyResources, value))
                {
                    return;
                }
                _myResources = value;
                RaisePropertyChanged("MyResources");
            }
        }

        /// <summary>
        /// Breadcrumb of the local path. Index 0 is the source root and each later entry is one
        /// folder level; RefreshResources joins them in this order.
        /// </summary>
        private ObservableCollection<MenuNavigation> _navMenus;
        public ObservableCollection<MenuNavigation> NavMenus
        {
            get => _navMenus;
            set
            {
                if (Equals(NavMenus, value))
                {
                    return;
                }
                _navMenus = value;  RaisePropertyChanged("NavMenus");
            }
        }

        private MenuNavigation _curMenu = null;
        public MenuNavigation CurrentMenu
        {
            get => _curMenu;
            set
            {
                // Navigation runs before _curMenu is stored, and only when a different non-null
                // menu is chosen. Setting null, as WndProc does, just clears the selection.
                if (!ReferenceEquals(_curMenu, value)&& value!=null)
                {
                    RefreshResources(value.Id);
                }
                _curMenu = value;  RaisePropertyChanged("CurrentMenu");
            }
        }

        private string _strCurFilePath = string.Empty;
        public string CurrentFilePath
        {
            get => _strCurFilePath;
            // Holds the listed folder, ending in a backslash, until a file is chosen; after that
            // it holds the file's full path, which ShowAsDialog returns.
            private set
            {
                if (string.Equals(_strCurFilePath, value, StringComparison.Ordinal))
                {
                    return;
                }
                _strCurFilePath = value; RaisePropertyChanged("CurrentFilePath");
            }
        }

        private string _strCurFileName = string.Empty;
        public string CurrentFileName
        {
            get => _strCurFileName;
            private set
            {
                if (string.Equals(_strCurFileName, value, StringComparison.Ordinal))
                {
                    return;
                }
                _strCurFileName = value; RaisePropertyChanged("CurrentFileName");
            }
        }

        private MyResource _myResource = null;
        public MyResource CurSelectedResource
        {
            get => _myResource;
            set
            {
                if (Equals(_myResource, value))
                {
                    return;
                }
                _myResource = value;  RaisePropertyChanged("CurSelectedResource");
            }
        }

        private DelegateCommand _loadedCommand;
        public DelegateCommand LoadedCommand
        {
            get => _loadedCommand;
            private set
            {
                if (Equals(_loadedCommand, value))
                {
                    return;
                }
                _loadedCommand = value; RaisePropertyChanged("LoadedCommand");
            }
        }

        private DelegateCommand _closeCommand;
        public DelegateCommand CloseCommand
        {
            get => _closeCommand;
            private set
            {
                if (Equals(_closeCommand, value))
                {
                    return;
                }
                _closeCommand = value;RaisePropertyChanged("CloseCommand");
            }
        }

        private DelegateCommand _openCommand;
        public DelegateCommand OpenCommand
        {
            get => _openCommand;
            private set
            {
                if (Equals(_openCommand, value))
                {
                    return;
                }
                _openCommand = value;RaisePropertyChanged("OpenCommand");
            }
        }

        private DelegateCommand _searchCommand;
        public DelegateCommand SearchCommand
        {
            get => _searchCommand;
            private set
            {
                if (Equals(_searchCommand, value))
                {
                    return;
                }
                _searchCommand = value;RaisePropertyChanged("SearchCommand");
            }
        }

        private Action _openAction;
        public Action OpenAction
        {
            get => _openAction;
            set
            {
                if (Equals(_openAction, value))
                {
                    return;
                }
                _openAction = value;RaisePropertyChanged("OpenAction");
            }
        }

        private Action _cancelAction;
        public Action CancelAction
        {
            get => _cancelAction;
            set
            {
                if (Equals(_cancelAction, value))
                {
                    return;
                }
                _cancelAction = value;RaisePropertyChanged("CancelAction");
            }
        }

        #endregion 属性

        #region 公开接口及方法
        /// <summary>
        /// Completes once the box closes. It returns (true, path) when a file was opened and
        /// (false, empty string) when the box was cancelled. Filter takes '|'-separated extensions
        /// without dots.
        /// </summary>
        public static async Task<(bool success, string file)> ShowAsDialog(string filter, string createTypeName)
        {
            OpenResource view = new OpenResource
            {
                Filter = filter,
                CreateTypeName = createTypeName
            };

            // The box is shown before the callbacks are assigned; both callbacks close it, and the
            // captured success and file locals carry the outcome past the await.
            MessageBoxViewModel messageBoxViewModel = MessageBoxManager.Default.ShowCustomizeMessageBox(view);

            bool success = false;
            string file = string.Empty;
            view.CancelAction = () =>
            {
                success = false;
                MessageBoxManager.Default.CloseMessageBox(messageBoxViewModel);
            };

            view.OpenAction = () =>
            {
                success = true;
                // Read at open time, after SelectResourceAsync has set CurrentFilePath to the
                // chosen file.
                file = view.CurrentFilePath;
                MessageBoxManager.Default.CloseMessageBox(messageBoxViewModel);
            };

            await messageBoxViewModel.WaitMessageBoxClose();

            return (success, file);
        }
        #endregion 公开接口及方法

        public OpenResource()
        {
            InitializeComponent();
            LoadedCommand = new DelegateCommand(Load);
            CloseCommand = new DelegateCommand(CloseWindow);
            OpenCommand = new DelegateCommand(async () => await OpenAsync());
            SearchCommand = new DelegateCommand(SearchFiles);
        }

        /// <summary>
        /// 加载资源浏览界面
        /// </summary>
        private void Load()
        {
            // Setting IsChecked raises the radio button's Checked event. ListenUsbDrivers needs a
            // parent Window, so it is called here rather than in the constructor.
            RadioButtonThisComputer.IsChecked = true;
            ListenUsbDrivers();
        }

        /// <summary>
        /// 查询添加章节
        /// </summary>
        private void IsSelectedNet()
        {
            // The grade list is fetched only while the static field is null, so later instances
            // reuse it without calling the service.
            if (_listBaseSearch == null)
            {
                _listBaseSearch = CreatingClient.Default.GetCreatingBasicInfoList()
                    .Select(CreateGrade.FromCreatingBasicInfo).ToList();
            }

            //填充年级信息
            Grades = new ObservableCollection<string> { "全部" };
            if (_listBaseSearch != null)
            {
                foreach (string item in _listBaseSearch.Select(item => item.Name).ToList())
                {
                    Grades.Add(item);
                }
            }

            if (Grades != null)
            {
                // Grade, book and chapter are preselected from Chapter.Default in this order,
                // because each setter rebuilds the next list. A name with no match yields null,
                // which CurrentGrade ignores and CurrentBook stores.
                CurrentGrade = Grades.ToList().Find(item => item == Chapter.Default.GradeName);
            }
            if (Books != null)
            {
                CurrentBook = Books.ToList().Find(item => item == Chapter.Default.BookName);
            }
            if (Chapters != null)
            {
                CurrentChapter = Chapters.ToList().Find(item => item == Chapter.Default.Name);
            }

            //开始搜索
            SearchCommand.Execute();

        }

        /// <summary>
        /// 在云端查询文件列表
        /// </summary>
        private void SearchFiles()
        {
            // Returns at the first await inside GetCloudResources, which is async void, so the
            // caller does not wait for the results.
            GetCloudResources();
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void CloseWindow()
        {
            // When CancelAction is unset, closing does nothing.
            CancelAction?.Invoke();
        }

        /// <summary>
        /// 打开资源
        /// </summary>
        private async Task OpenAsync()
        {
            if (CurSelectedResource == null)
            {
                return;
            }
            await SelectResourceAsync(CurSelectedResource);
        }

        /// <summary>
        /// 初始化本机资源管理器列表
        /// </summary>
        private void InitMyComputer()
        {
            if (MyFileSources == null)
            {
                MyFileSources = new ObservableCollection<FileSource>();
            }
            MyFileSources.Clear();
            // Sources are added in order: My Documents, Desktop, then drives, and the first one is
            // selected at the end. Folder paths get a trailing backslash because RefreshResources
            // appends folder names each followed by "\\"; drive names already end with one.
            FileSource myDocuments = new FileSource
            {
                Title = SourceType.MyDocuments.GetDescription(),
                SourceType = SourceType.MyDocuments,
                Path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\",
                Description = string.Empty,
                IsNetSource = false
            };
            MyFileSources.Add(myDocuments);
            myDocuments = null;
            FileSource desktop = new FileSource
            {
                Title = SourceType.Desktop.GetDescription(),
                SourceType = SourceType.Desktop,
                Path = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\",
                Description = string.Empty
            };
            MyFileSources.Add(desktop);
            desktop = null;
            // Fixed and network drives come first, with a size only when ready. CD drives are
            // skipped, and removable drives are added after them without a size.
            IEnumerable<DriveInfo> drivesInfos = DriveInfo.GetDrives().Where(d => d != null && d.DriveType != DriveType.CDRom && d.DriveType != DriveType.Removable);
            string strDescription = SourceType.Disk.GetDescription();
            foreach (DriveInfo drivesInfo in drivesInfos)
            {
                FileSource file = new FileSource
                {
                    Title = strDescription + "(" + drivesInfo.Name.Trim('\\') + ")",
                    SourceType = SourceType.Disk,
                    Path = drivesInfo.Name,
                    Description = drivesInfo.IsReady ? Utils.GetSize(drivesInfo.TotalSize - drivesInfo.TotalFreeSpace) + "/" + Utils.GetSize(drivesInfo.TotalSize) : string.Empty
                };
                MyFileSources.Add(file);
                file = null;
            }
            IEnumerable<DriveInfo> drivesRemoveInfos = DriveInfo.GetDrives().Where(d => d != null && d.DriveType == DriveType.Removable);
            strDescription = SourceType.UObject.GetDescription();
            foreach (DriveInfo drivesInfo in drivesRemoveInfos)
            {
                // Removable drives take the UObject title but keep SourceType.Disk, and get no
                // size description.
                FileSource file = new FileSource
                {
                    Title = strDescription + "(" + drivesInfo.Name.Trim('\\') + ")",
                    SourceType = SourceType.Disk,
                    Path = drivesInfo.Name
                };
                MyFileSources.Add(file);
            }

            if (MyFileSources != null)
            {
                // Selecting the first source, My Documents, runs InitMenus, which lists that
                // folder.
                CurFileSource = MyFileSources.FirstOrDefault();
            }
        }

        /// <summary>
        /// 获取本地资源目录列表
        /// </summary>
        /// <param name="strDirPath"></param>
        private void GetLocalResources(string strDirPath)
        {
            if (MyResources == null)
            {
                MyResources = new ObservableCollection<MyResource>();
            }
            // The list is cleared first, so a missing directory leaves it empty.
            MyResources.Clear();

            DirectoryInfo directoryInfo = new DirectoryInfo(strDirPath);
            if (!directoryInfo.Exists)
            {
                return;
            }

            //遍历目录文件夹
            foreach (DirectoryInfo dir in directoryInfo.GetDirectories().AsParallel().AsOrdered().Where(g => IsValidDirectory(g)))
            {
                // Folders are filtered in parallel, with the results kept in directory order. Each
                // folder gets the largest NavMenus Id as ParentId and that value plus one as Id;
                // for example, menus "0" and "1" give every folder ParentId "1" and Id "2". Menu
                // Ids must therefore parse as integers.
                MyResource folder = new MyResource()
                {
                    Name = dir.Name,
                    Icon = ResourceSelectModule.ImgFolder.Value,
                    IsFile = false,
                    ParentId = Convert.ToString(NavMenus.Max(t => Convert.ToInt32(t.Id)))
                };
                folder.Id = Convert.ToString(Convert.ToInt32(folder.ParentId) + 1);

                try
                {
                    MyResources.Add(folder);
                }
                catch
                {
                    //ignore
                }
            }

            //遍历文件
            IEnumerable<FileInfo> files = _filters.Length == 0
                ? directoryInfo.GetFiles().Where(f => IsValidFile(f))
                : directoryInfo.GetFiles().Where(f => IsValidFile(f) && _filters.Contains(f.Extension));
            // A file must pass IsValidFile and, when _filters is non-empty, have one of its
            // extensions exactly as written.
            foreach (FileInfo file in files)
            {
                string strExtName = file.Extension;
                MyResource myResource = new MyResource();
                // IsValidFile rejects files without an extension, so the name contains a dot.
                // Everything before the last dot is the display name; for example, "notes.v2.pdf"
                // gives "notes.v2" and Ext "pdf".
                int intLastIndex = file.Name.LastIndexOf(".");
                myResource.Name = file.Name.Substring(0, intLastIndex);
                myResource.Ext = strExtName.Substring(1);
                myResource.IsFile = true;
                FileTypeInfo fileType = FileTypeMap.GetFileType(strExtName);
                //根据扩展名返回图片
                if (ResourceSelectModule.FileTypeMappingImgs.Value.ContainsKey(fileType))
                {
                    // Only file types present in FileTypeMappingImgs are listed; a mapped but null
                    // image falls back to IconManager's icon for the extension.
                    System.Windows.Media.Imaging.BitmapImage imgIcon = ResourceSelectModule.FileTypeMappingImgs.Value[fileType];
                    if (imgIcon != null)
                    {
                        myResource.Icon = imgIcon;
                    }
                    else
                    {
                        myResource.Icon = IconManager.GetIconWithExtension(myResource.Ext);
                    }
                    MyResources.Add(myResource);
                }
            }
        }

        /// <summary>
        /// 是否有效的文件夹
        /// </summary>
        /// <param name="dir"></param>
        /// <returns></returns>
        private static bool IsValidDirectory(DirectoryInfo dir)
        {
            // Hidden folders and the listed recycle-bin, upgrade and system-volume names are
            // excluded, with names compared case-sensitively. An exception while reading
            // attributes also marks the folder invalid.
            bool isValidDirectory = true;
            try
            {
                if ((dir.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden || dir.Name == "RECYCLER"
                 || dir.Name == "RECYCLED" || dir.Name == "Recycled" || dir.Name == "$Recycle.Bin"
                 || dir.Name == "$RECYCLE.BIN" || dir.Name == "$WINDOWS.~BT" || dir.Name == "$Windows.~WS"
                 || dir.Name == "System Volume Information")
                {
                    isValidDirectory = false;
                }
            }
            catch
            {
                isValidDirectory = false;
            }
            return isValidDirectory;
        }

        /// <summary>
        /// 是否有效的文件
        /// </summary>
        /// <param name="fi"></param>
        /// <returns></returns>
        private static bool IsValidFile(FileInfo fi)
        {
            // The extension is trimmed of dots and lowercased, so ".PDF" is checked as "pdf". A
            // file is rejected when it is hidden, has no extension, or has an extension in the
            // listed set; an exception while reading attributes also rejects it.
            bool isValidFile = true;
            string strExtType = fi.Extension.Trim('.').ToLower();

            try
            {
                if ((fi.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden || string.IsNullOrWhiteSpace(strExtType))
                {
                    isValidFile = false;
                }
                else if (strExtType == "sys" || strExtType == "ini" || strExtType == "bin" || strExtType == "log" || strExtType == "lnk"
                     || strExtType == "com" || strExtType == "bat" || strExtType == "db" || strExtType == "snk" || strExtType == "vbs" || strExtType == "wsh"
                     || strExtType == "aca" || strExtType == "acf" || strExtType == "acm" || strExtType == "bak" || strExtType == "bas" || strExtType == "dat")
                {
                    isValidFile = false;
                }
                // Office owner files starting with "~$" are rejected only for the Word, Excel and
                // PowerPoint extensions listed.
                if (fi.Name.StartsWith("~$"))
                {
                    if (strExtType == "doc" || strExtType == "docx" || strExtType == "xls" || strExtType == "xlsx" || strExtType == "ppt" || strExtType == "pptx")
                    {
                        isValidFile = false;
                    }
                }
                // This compares the whole attribute set, so it matches only files carrying that
                // single attribute; for example, System alone matches but System plus Archive does
                // not.
                if (fi.Attributes == FileAttributes.Hidden || fi.Attributes == FileAttributes.System)
                {
                    isValidFile = false;
                }
            }
            catch
            {
                isValidFile = false;
            }
            return isValidFile;
        }

        /// <summary>
        /// 监听Usb驱动器列表
        /// </summary>
        private void ListenUsbDrivers()
        {
            // The hook is added at most once per control, and only when a hosting window with an
            // HwndSource is found.
            Window wnd = TreeHelper.TryFindParent<Window>(this);
            if (!_isAddHooked && wnd != null)
            {
                if (PresentationSource.FromVisual(wnd) is HwndSource source)
                {
                    _isAddHooked = true;
                    source.AddHook(WndProc);
                }
            }
        }

        #region 常量
        /// <summary>
        /// The Windows WM_DEVICECHANGE message, sent when devices such as USB drives are added or
        /// removed.
        /// </summary>
        private const int WmDeviceChange = 0x0219;
        #endregion 常量

        #region 变量
        private bool _isAddHooked;
        #endregion 变量

        #region 方法

        #region 处理usb插入事件
        /// <summary>
        /// 设备变更消息监听
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="msg"></param>
        /// <param name="wideParam"></param>
        /// <param name="longParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        private IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wideParam, IntPtr longParam, ref bool handled)
        {
            if (msg == WmDeviceChange)
            {
                // On any device change the source list is rebuilt, which also reselects the first
                // source and lists it.
                InitMyComputer();
                // This check runs after InitMyComputer, so it sees the path set for the reselected
                // first source; when that folder does not exist, the navigation state is cleared.
                if (CurrentFilePath != string.Empty && !Directory.Exists(CurrentFilePath))
                {
                    NavMenus = null;
                    CurrentMenu = null;
                    // The field is cleared directly so the CurFileSource setter does not rebuild
                    // the menus; CurrentMenu = null skips RefreshResources because of the null
                    // check in its setter.
                    _curFileSource = null;
                    CurrentFilePath = string.Empty;
                    CurSelectedResource = null;
                    MyResources.Clear();
                }
            }
            // handled stays false and zero is returned, so the message still reaches other hooks
            // and the window's own procedure.
            return IntPtr.Zero;
        }
        #endregion 处理usb插入事件

        #region 获取资源列表

        /// <summary>
        /// 获取添加资源列表
        /// </summary>
        private async void GetCloudResources()
        {
            // The waiting box is closed in finally even when loading throws; the result is
            // assigned after the await, back on the calling context.
            MessageBoxViewModel messageBoxViewModel = MessageBoxManager.Default.ShowWaitingMessageBox("正在加载，请稍候...", "", false);
            try
            {
                // GetMyCloudResources runs on a thread-pool thread and reads the filter properties
                // from there.
                this.MyResources = await this.GetMyCloudResourcesAsync();
            }
            finally
            {
                MessageBoxManager.Default.CloseMessageBox(messageBoxViewModel);
            }
        }

        private Task<ObservableCollection<MyResource>> GetMyCloudResourcesAsync()
        {
            return Task.Run(this.GetMyCloudResources);
        }

        private ObservableCollection<MyResource> GetMyCloudResources()
        {
            // "全部" is sent as an empty string for grade, book and chapter. A null SearchText
            // becomes empty, while a null grade, book or chapter stays null.
            string strGradeName = (_curGrade == "全部") ? string.Empty : _curGrade;
            string strBookName = (_currentBook == "全部") ? string.Empty : _currentBook;
            string strChapter = (CurrentChapter == "全部") ? string.Empty : CurrentChapter;
            string strSearchText = SearchText ?? string.Empty;
            // Arguments go in the order type, grade, chapter, book, search text.
            List<CreatingFileInfo> lstCreatingInfo = CreatingClient.Default.GetCreatingFileInfoList(CreateTypeName, strGradeName, strChapter, strBookName, strSearchText);
            ObservableCollection<MyResource> lstMyResource = new ObservableCollection<MyResource>(lstCreatingInfo.Select(MyResource.FromCreatingFileInfo).ToList());
            foreach (MyResource item in lstMyResource)
            {
                item.IsFile = true;
                // Cloud names include the extension, which is stripped for display. Unlike the
                // local listing, types missing from FileTypeMappingImgs are kept with an
                // IconManager icon, and a mapped image is used as is.
                item.Name = Path.GetFileNameWithoutExtension(item.Name);
                FileTypeInfo fileType = FileTypeMap.GetFileType(item.Ext);
                if (ResourceSelectModule.FileTypeMappingImgs.Value.ContainsKey(fileType))
                {
                    item.Icon = ResourceSelectModule.FileTypeMappingImgs.Value[fileType];
                    continue;
                }
                item.Icon = IconManager.GetIconWithExtension(item.Ext);
            }
            return lstMyResource;
        }
        #endregion 获取资源列表

        #region 下载资源
        private async Task DownloadMyResourceFileAsync(MyResource myResource)
        {

            // Cached files live under the data directory in
            // MimeNo\Creating\<CreateTypeName>\<Name>.<Ext>. An existing file with that name is
            // reused without downloading, so cloud files with the same name and extension share
            // one cache entry.
            string strDataPath = Utils.CreateAndGetDataDirectory(@"MimeNo\Creating\" + CreateTypeName + @"\");
            string strLocalFilePath = strDataPath + myResource.Name + "." + myResource.Ext;
            if (!File.Exists(strLocalFilePath))
            {
                // On a cache miss the file is downloaded by its cloud Id into the same folder. A
                // null or missing result throws FriendlyMessageException and leaves FileName
                // unchanged.
                strLocalFilePath = await FileClient.Default.DownloadWithCacheByFileIdAsync(myResource.Id, strDataPath);
                if (strLocalFilePath == null || !File.Exists(strLocalFilePath))
                {
                    throw new FriendlyMessageException("文件下载失败！");
                }
            }


            // SelectResourceAsync reads FileName as the path to return.
            myResource.FileName = strLocalFilePath;
        }
        #endregion 下载资源

        /// <summary>
        /// 初始化菜单
        /// </summary>
        private void InitMenus()
        {
            if (NavMenus == null)
            {
                NavMenus = new ObservableCollection<MenuNavigation>();
            }
            NavMenus.Clear();

            // The breadcrumb is reset to one root entry for the current source: Id "0" for local
            // sources, which seeds the folder Ids in GetLocalResources, or empty for network
            // sources.
            MenuNavigation menu = new MenuNavigation()
            {
                Id = _curFileSource.IsNetSource ? string.Empty : "0",
                ParentId = "-1",
                Name = _curFileSource.Title,
                Icon = _curFileSource.IsNetSource ? ResourceSelectModule.ImgNetDirkHome.Value : ResourceSelectModule.ImgComputerHome.Value
            };
            NavMenus.Add(menu);
            // Setting CurrentMenu runs RefreshResources for the root, which lists the source path;
            // the call below lists it again and sets CurrentFilePath to that same path.
            CurrentMenu = menu;

            GetLocalResources(_curFileSource.Path);

            CurrentFilePath = _curFileSource.Path;
        }

        /// <summary>
        /// 刷新资源列表
        /// </summary>
        /// <param name="strId"></param>
        private void RefreshResources(string strId)
        {
            // Cuts the breadcrumb after the last menu with this Id, then rebuilds the path. For
            // example, with menus root, "A", "B" on source "C:\", picking "A" removes "B" and
            // gives "C:\A\". No match gives IndexOf(null), which is -1, so nothing is removed.
            int intIndex = NavMenus.IndexOf(NavMenus.LastOrDefault(t => t.Id == strId));
            if (intIndex != -1)
            {
                for (int i = NavMenus.Count - 1; i > intIndex; i--)
                {
                    NavMenus.RemoveAt(i);
                }
            }

            CurrentFilePath = _curFileSource.Path;
            // Index 0 is the root, whose path is the source path, so names are joined from index
            // 1, each followed by a backslash.
            for (int j = 1; j < NavMenus.Count; j++)
            {
                CurrentFilePath += NavMenus[j].Name + "\\";
            }

            GetLocalResources(CurrentFilePath);
        }
        #endregion 方法

        #region 手势操作
        /// <summary>
        /// 双击、双指轻点开始标记
        /// </summary>
        private readonly Stopwatch _swDoubleTap = new Stopwatch();

        /// <summary>
        /// 最后一次点击位置
        /// </summary>
        private Point _ptLastTapLocation;
        #endregion 手势操作

        /// <summary>
        /// 双击打开资源
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void ListBoxItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (sender is ListBoxItem)
                {
                    if (!(((ListBoxItem)sender).DataContext is MyResource myResource))
                    {
                        return;
                    }
                    // Ignored when no file source has been chosen.
                    if (CurFileSource == null)
                    {
                        return;
                    }
                    await this.SelectResourceAsync(myResource);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a failed download, is rethrown wrapped in
                // FriendlyMessageException; from an async void handler it is raised on the UI
                // synchronization context.
                throw new FriendlyMessageException("获取资源失败.", ex);
            }
        }

        //手写笔触摸
        private void StylusDown_MouseDoubleClick(object sender, StylusDownEventArgs e)
        {
            // The stylus path calls the double-click handler with default event args, which that
            // handler does not read.
            if (IsDoubleTap(sender as IInputElement, e))
            {
                e.Handled = true;
                //笔点击后可能没有双击消息
                ListBoxItem_MouseDoubleClick(sender, default);
            }
        }

        /// <summary>
        /// 确定资源
        /// </summary>
        /// <param name="myResource"></param>
        private async Task SelectResourceAsync(MyResource myResource)
        {
            // A file sets CurrentFilePath and CurrentFileName and then calls OpenAction. A folder
            // is pushed onto NavMenus instead, and making it CurrentMenu lists it.
            if (myResource.IsFile)
            {
                if (IsNetDirkSelect)
                {
                    await DownloadMyResourceFileAsync(myResource);
                    CurrentFilePath = myResource.FileName;
                    CurrentFileName = myResource.Name;
                }
                else
                {
                    // For local files CurrentFilePath is the listed folder ending in a backslash,
                    // so appending the name and extension gives the full path.
                    CurrentFilePath += myResource.Name + "." + myResource.Ext;
                    CurrentFileName = myResource.Name;
                }
      
                // OpenAction is invoked without a null check, so it must be set beforehand, as
                // ShowAsDialog does.
                OpenAction.Invoke();
            }
            else
            {
                // The selection is cleared before navigating, so OpenCommand does not act on an
                // item from the previous folder.
                CurSelectedResource = null;
                MenuNavigation menu = new MenuNavigation
                {
                    Id = myResource.Id,
                    ParentId = myResource.ParentId ?? string.Empty,
                    Name = myResource.Name,
                    Icon = ResourceSelectModule.ImgArrowHome.Value
                };
                NavMenus.Add(menu);
                CurrentMenu = menu;
            }
        }

        /// <summary>
        /// 是否双击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        private bool IsDoubleTap(IInputElement sender, StylusDownEventArgs e)
        {
            // A tap counts as the second of a double tap when it lands less than 35 units from the
            // previous tap and within 0.7 seconds of it; position and timer are reset on every
            // call. For example, taps at (10,10) and (30,25) 0.4 s apart are 25 units apart and
            // count. The first tap reads zero from the unstarted stopwatch and never counts.
            Point pt = e.GetPosition(sender);
            //判断距离。
            Vector vt = Point.Subtract(pt, _ptLastTapLocation);
            bool fCloseEnough = vt.Length < 35;
            _ptLastTapLocation = pt;
            //判断时间
            TimeSpan ts = _swDoubleTap.Elapsed;
            _swDoubleTap.Restart();
            bool fDuringDoubleTime = ts != TimeSpan.Zero && ts < TimeSpan.FromSeconds(0.7);
            return (fCloseEnough && fDuringDoubleTime);
        }

        /// <summary>
        /// 选择我的电脑 显示资源列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Togbtn_computer_Checked(object sender, RoutedEventArgs e)
        {
            InitMyComputer();
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Names are passed as string literals, so they must match the property names exactly for
        /// bindings to update.
        /// </summary>
        protected void RaisePropertyChanged(string strPropertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(strPropertyName));
        }
    }
}

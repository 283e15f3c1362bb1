/*
 * Drives the page where the user picks a grade, then a book, then a chapter before entering a
 * class session. Loaded reads the user's last saved selection and calls GetGrades. From there each
 * Current* setter starts the next level's load without awaiting it: a chosen grade fills Books and
 * picks a book, and that book fills Chapters and picks a chapter. Each level comes from
 * subdirectory names under User.Default.Level when User.Default.IsLocal is set, or otherwise from
 * CatalogClient behind a waiting box. The saved selection preselects each level by name, falling
 * back to the first item. EnterCommand copies the final choice into Chapter.Default, saves it and
 * navigates to the main view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BaseExtensions;
using MimeNo.MainCore.Common;
using MimeNo.MainCore.Service;
using MimeNo.Utilities.Common;
using MimeNo.Utilities.Model;
using MimeNo.Utilities.Service;
using MimeNo.Utilities.Xml;
using Music.Exceptions;
using Music.HttpClient2.Classroom;
using Music.HttpClient2.Helper;
using Prism.Regions;
using WpfFrame;
using WpfFrame.Commands;
using WpfFrame.MessageBox;

namespace MimeNo.MainCore.ViewModel
{
    /// <summary>
    /// 班级选择页面视图模型
    /// </summary>
    public class ChooseClsRoomViewModel : NotificationObject
    {
        private DelegateCommand _loadedCommand;
        public DelegateCommand LoadedCommand
        {
            get { return _loadedCommand; }
            set
            {
                if (Equals(_loadedCommand, value)) return;
                _loadedCommand = value;
                OnPropertyChanged("LoadedCommand");
            }
        }

        private DelegateCommand _unLoadedCommand;
        public DelegateCommand UnLoadedCommand
        {
            get { return _unLoadedCommand; }
            set
            {
                if (Equals(_unLoadedCommand, value)) return;
                _unLoadedCommand = value;
                OnPropertyChanged("UnLoadedCommand");
            }
        }

        private DelegateCommand _enterCommand;
        public DelegateCommand EnterCommand
        {
            get { return _enterCommand; }
            set
            {
                if (Equals(_enterCommand, value)) return;
                _enterCommand = value;
                OnPropertyChanged("EnterCommand");
            }
        }

        private DelegateCommand _backCommand;
        public DelegateCommand BackCommand
        {
            get { return _backCommand; }
            set
            {
                if (Equals(_backCommand, value)) return;
                _backCommand = value;
                OnPropertyChanged("BackCommand");
            }
        }

        private DelegateCommand _exitCommand;
        public DelegateCommand ExitCommand
        {
            get { return _exitCommand; }
            set
            {
                if (Equals(_exitCommand, value)) return;
                _exitCommand = value;
                OnPropertyChanged("ExitCommand");
            }
        }

        public string HelpResourceId { get; } = "GRADE_VOLUME_UNIT";

        private readonly IRegionManager _regionManager;
        private readonly NavigationCatalog _navigationCatalog;

        #region 变量
        /// <summary>
        /// Last selection saved for the current login, read in Loaded; when it is null, every level
        /// simply picks its first item.
        /// </summary>
        private UserChapter _userChapter;
        #endregion

        #region 属性
        /// <summary>
        /// 年级，国小为1-6年
        /// </summary>
        private ObservableCollection<GradeViewModel> _grades;
        private GradeViewModel _curGradeViewModel;

        public ObservableCollection<GradeViewModel> Grades
        {
            get { return _grades; }
            set
            {
                if (Equals(Grades, value)) return;
                _grades = value;
                OnPropertyChanged("Grades");
            }
        }

        public GradeViewModel CurrentGradeViewModel
        {
            get { return _curGradeViewModel; }
            set
            {
                // There is no equality guard here, so assigning the same grade again reruns
                // SwitchGrade; the call is not awaited, so its errors surface only through
                // SwitchGrade's own handler.
                _curGradeViewModel = value;
                OnPropertyChanged("CurrentGradeViewModel");
                if (_curGradeViewModel != null) SwitchGrade().IgnoreCompletion();
            }
        }

        /// <summary>
        /// 获取年级
        /// 新增本地化年级为一二三四五六年级
        /// </summary>
        /// <returns></returns>
        private async Task GetGrades()
        {
            List<GradeViewModel> grades;
            //课件类型
            if (User.Default.IsLocal && !string.IsNullOrEmpty(User.Default.Level))
            {
                // Local mode treats Level as a directory path and keeps only subfolders whose
                // names end with the grade suffix; the remote branch takes grades from the teacher
                // info instead.
                var gradeNames = MimeNo.Utilities.Common.Utils.GetSubDirNames(User.Default.Level).Where(t => t.EndsWith("年级"));
                grades = new List<GradeViewModel>();
                grades.AddRange(gradeNames.Select(gradeName => new GradeViewModel(gradeName)));
            }
            else
            {
                // The waiting box is closed in finally, so it disappears even when the request
                // throws.
                var messageBox = MessageBoxManager.Default.ShowWaitingMessageBox("正在加载数据,请稍候...", "", false);
                try
                {
                    var teacher = new TeacherViewModel(await CatalogClient.Default.GetTeacherInfoAsync());
                    grades = teacher.Grades;

                    // The teacher info also supplies the AES key and the membership level; Level
                    // is overwritten here and written back to the XML store for this login, so the
                    // RT check in EnterChangeClassRoom sees the server value.
                    AesHelper.Key = teacher.Aes;
                    //更新当前会员等级
                    User.Default.Level = teacher.MembershipLevel;
                    //会员等级回写
                    XmlHelper.AddOrUpdateLevelKey(User.Default.Login, User.Default.Level, AesHelper.Key);
                }
                finally
                {
                    MessageBoxManager.Default.CloseMessageBox(messageBox);
                }
            }

            // An empty result from either branch is reported as a friendly error instead of
            // leaving the page with no grades.
            if (grades == null || !grades.Any())
            {
                throw new FriendlyMessageException("获取年级失败");
            }

            // Grades are sorted by the first character of each name mapped through ToChar; for
            // example, a name starting with 三 maps to '3' and sorts after one starting with 二,
            // which maps to '2'.
            Grades = new ObservableCollection<GradeViewModel>(grades.OrderBy(t => ToChar(t.Name[0])));

            if (Grades?.Count > 0)
            {
                // Assigning CurrentGradeViewModel starts SwitchGrade, which cascades on to books
                // and chapters.
                if (_userChapter != null)
                    CurrentGradeViewModel = Grades.FirstOrDefault(t => t.Name == _userChapter.GradeName) ??
                                            Grades.FirstOrDefault();
                else
                    CurrentGradeViewModel = Grades.FirstOrDefault();
            }
        }

        /// <summary>
        /// 转年级
        /// 新增年级为一二三四五六年级
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        private static char ToChar(char x)
        {
            const string strAll = "一二三四五六七八九";
            const string strNumber = "123456789";
            // IndexOf gives the position of x among the numerals, and the digit at the same
            // position is returned; a character not in the list gives -1, the indexer then throws
            // IndexOutOfRangeException, and GetGrades fails.
            return strNumber[strAll.IndexOf(x)];
        }

        /// <summary>
        /// 新增进入年级对应该年级页
        /// </summary>
        /// <returns></returns>
        private async Task SwitchGrade()
        {
            try
            {
                // Books are cached on the grade view model, so returning to a grade reuses them;
                // an empty cached list counts as not loaded and is fetched again.
                if ((CurrentGradeViewModel?.Books?.Count ?? 0) == 0)
                {
                    Books = await GetBooks();
                    CurrentGradeViewModel.Books = Books;
                }
                else
                    Books = CurrentGradeViewModel.Books;
                // Setting CurrentBook starts SwitchBook; if Books is empty, CurrentBook becomes
                // null and no chapter load happens.
                if (_userChapter != null)
                    CurrentBook = Books.FirstOrDefault(t => t.Name == _userChapter.BookName) ?? Books.FirstOrDefault();
                else
                    CurrentBook = Books.FirstOrDefault();
            }
            catch (Exception exception)
            {
                // Failures are reported through the shared handler rather than thrown, because the
                // setter that starts this task does not await it.
                await ExceptionHandler.Default.HandleException(new FriendlyMessageException("获取课本失败！", exception));
            }
        }

        /// <summary>
        /// 课本（二年级上册等）
        /// </summary>
        private ObservableCollection<Book> _books;

        public ObservableCollection<Book> Books
        {
            get { return _books; }
            set
            {
                if (Equals(Books, value)) return;
                _books = value;
                OnPropertyChanged("Books");
            }
        }

        private Book _currentBook;

        public Book CurrentBook
        {
            get { return _currentBook; }
            set
            {
                if (Equals(_currentBook, value)) return;
                _currentBook = value;
                OnPropertyChanged("CurrentBook");
                // Unlike the grade setter, this one returns early on an equal value, so
                // reselecting the same book does not reload chapters.
                if (_currentBook != null) SwitchBook().IgnoreCompletion();
            }
        }

        /// <summary>
        /// 获取课本
        /// 增加本地课本获取逻辑
        /// </summary>
        /// <returns></returns>
        private async Task<ObservableCollection<Book>> GetBooks()
        {
            List<Book> bookList = new List<Book>();

            if (User.Default.IsLocal)
            {
                // Local books are subfolders of Level\GradeName whose names end with the book
                // suffix.
                var books = MimeNo.Utilities.Common.Utils.GetSubDirNames(User.Default.Level + "\\" + CurrentGradeViewModel.Name)
                    .Where(t => t.EndsWith("册"));
                foreach (string bookName in books)
                {
                    bookList.Add(new Book { Name = bookName });
                }
            }
            else
            {
                var messageBox = MessageBoxManager.Default.ShowWaitingMessageBox("正在加载数据,请稍候...", "", false);
                try
                {
                    // The remote catalog is queried with the grade id, and each entry becomes a
                    // Book.
                    bookList = (await CatalogClient.Default.GetCatalogAsync(CurrentGradeViewModel.Id)).Select(v => new Book(v))
                        .ToList();
                }
                finally
                {
                    MessageBoxManager.Default.CloseMessageBox(messageBox);
                }
            }

            return new ObservableCollection<Book>(bookList);
        }

        private async Task SwitchBook()
        {
            try
            {
                // Chapters are cached on the book in the same way that books are cached on the
                // grade; an empty list is never stored, so a later switch to this book fetches
                // again.
                if ((CurrentBook?.LstChapters?.Count ?? 0) == 0)
                {
                    Chapters = await GetChapters();

                    // With no chapters the method returns before choosing one, so CurrentChapter
                    // is not reassigned here.
                    if ((Chapters?.Count ?? 0) == 0) return;

                    CurrentBook.LstChapters = Chapters;
                }
                else
                    Chapters = CurrentBook.LstChapters;

                if (_userChapter != null)
                    CurrentChapter = Chapters.FirstOrDefault(t => t.Name == _userChapter.ChapterName) ??
                                     Chapters.FirstOrDefault();
                else
                    CurrentChapter = Chapters.FirstOrDefault();
            }
            catch (Exception exception)
            {
                // Chapter load errors go to the shared handler, as they do in SwitchGrade.
                await ExceptionHandler.Default.HandleException(new FriendlyMessageException("获取章节失败！", exception));
            }
        }

        private ObservableCollection<Chapter> _chapters;

        public ObservableCollection<Chapter> Chapters
        {
            get { return _chapters; }
            set
            {
                if (Equals(Chapters, value)) return;
                _chapters = value;
                OnPropertyChanged("Chapters");
            }
        }

        /// <summary>
        /// 当前章节
        /// </summary>
        private Chapter _currentChapter;

        public Chapter CurrentChapter
        {
            get { return _currentChapter; }
            set
            {
                if (Equals(_currentChapter, value)) return;
                _currentChapter = value;
                OnPropertyChanged("CurrentChapter");

                // BaseDir joins Level and the grade, book and chapter names with backslashes: with
                // names G, B and C it becomes Level\G\B\C. It is set only for a non-null chapter.
                if (_currentChapter != null)
                    Chapter.Default.BaseDir = MimeNo.Utilities.Common.Utils.CreateAndGetDataDirectory(
                        User.Default.Level + "\\" + CurrentGradeViewModel.Name + "\\" + CurrentBook.Name + "\\" +
                        _currentChapter.Name);

                // This is raised on every change, so the Enter button's enabled state, which
                // depends on CurrentChapter being non-null, follows the selection.
                EnterCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        ///获取章节
        /// 增加本地课件章节获取逻辑
        /// </summary>
        /// <returns></returns>
        private async Task<ObservableCollection<Chapter>> GetChapters()
        {
            var chapters = new List<Chapter>();

            if (User.Default.IsLocal)
            {
                // Local chapters are subfolders of Level\Grade\Book whose names end with the
                // chapter suffix.
                var dirNames =
                    MimeNo.Utilities.Common.Utils.GetSubDirNames(User.Default.Level + "\\" + CurrentGradeViewModel.Name + "\\" +
                                         CurrentBook.Name).Where(t => t.EndsWith("单元"));
                chapters.AddRange(dirNames.Select(chapter => new Chapter { Name = chapter }));
            }
            else
            {
                var messageBox = MessageBoxManager.Default.ShowWaitingMessageBox("正在加载数据,请稍候...", "", false);
                try
                {
                    // Remote chapters are queried by the book id.
                    chapters.AddRange((await CatalogClient.Default.GetCatalogAsync(CurrentBook.Id)).Select(v => new Chapter(v)));
                }
                finally
                {
                    MessageBoxManager.Default.CloseMessageBox(messageBox);
                }
            }
            // Both branches are sorted by chapter name before being returned.
            return new ObservableCollection<Chapter>(chapters.OrderBy(t => t.Name));
        }

        /// <summary>
        /// 返回按钮是否能按
        /// </summary>
        private bool _canBack = true;

        public bool CanBack
        {
            get { return _canBack; }
            set
            {
                if (_canBack == value) return;
                _canBack = value;
                OnPropertyChanged("CanBack");
                // BackCommand's can-execute reads CanBack, so the command must be told whenever
                // the value changes.
                BackCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion

        public ChooseClsRoomViewModel(IRegionManager regionManager, NavigationCatalog navigationCatalog)
        {
            _regionManager = regionManager;
            _navigationCatalog = navigationCatalog;

            // Loaded is wrapped in an async lambda, so the command returns before grades have
            // finished loading.
            LoadedCommand = new DelegateCommand(async () => { await Loaded(); });
            UnLoadedCommand = new DelegateCommand(UnLoaded);
            // Enter is enabled only once a chapter is selected; CurrentChapter's setter refreshes
            // this state.
            EnterCommand = new DelegateCommand(EnterChangeClassRoom, () => CurrentChapter != null);
            BackCommand = new DelegateCommand(Back, () => CanBack);
            ExitCommand = new DelegateCommand(CloseWindow);
        }

        /// <summary>
        /// 加载
        /// 主要修改为自动加载默认的年级，以及课件
        /// </summary>
        /// <returns></returns>
        private async Task Loaded()
        {
            //获取当前课程信息
            _userChapter = XmlHelper.GetDefaultChapter(User.Default.Login);
            //获取年级、册次
            await GetGrades();
        }

        private void UnLoaded()
        {
            // All loaded lists are dropped, so the next Loaded rebuilds them from scratch.
            Books?.Clear();
            Books = null;
            Grades?.Clear();
            Grades = null;
            Chapters?.Clear();
            Chapters = null;
            // Book and grade are cleared through their fields rather than their properties, so no
            // change notification is raised and neither SwitchBook nor SwitchGrade runs;
            // CurrentChapter goes through its setter, which disables Enter.
            _currentBook = null;
            CurrentChapter = null;
            _curGradeViewModel = null;
            CurrentChapter = null;
            GC.Collect();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 进入课堂活动
        /// 保存课件信息
        /// </summary>
        private void EnterChangeClassRoom()
        {
            // Entry requires a non-empty Level starting with RT; otherwise a friendly permission
            // error is thrown.
            if (string.IsNullOrEmpty(User.Default.Level) ||
                !User.Default.Level.StartsWith("RT"))
            {
                throw new FriendlyMessageException("您当前无此权限.");
            }
            // This guards against entering before the cascade has finished selecting a book and a
            // chapter.
            if (CurrentBook == null || CurrentChapter == null) throw new FriendlyMessageException("系统出错,请退出后重新登录");

            //课件标记，方便获取书本、章节信息
            Chapter.Default.Id = CurrentChapter.Id;
            // Ids and names are copied into the shared Chapter.Default, so later views can read
            // the chosen grade, book and chapter.
            Chapter.Default.GradeId = CurrentChapter.GradeId;
            Chapter.Default.BookId = CurrentChapter.BookId;

            Chapter.Default.GradeName = CurrentGradeViewModel.Name;
            Chapter.Default.BookName = CurrentBook.Name;
            Chapter.Default.Name = CurrentChapter.Name;
            // The XML save runs on a background task that is not awaited, so the navigation below
            // does not wait for it; a first-time user gets a new record, and an existing user's
            // record is updated.
            Task.Factory.StartNew(() =>
            {
                var uId = User.Default.Login;
                if (!XmlHelper.IsExistsCurrentUser(uId))
                {
                    XmlHelper.AddUserChapter(new UserChapter
                    {
                        UId = uId,
                        GradeName = CurrentGradeViewModel.Name,
                        BookName = CurrentBook.Name,
                        ChapterName = CurrentChapter.Name,
                        Time = DateTime.Now
                    });
                }
                else
                    XmlHelper.UpdateUserChapter(uId, CurrentGradeViewModel.Name, CurrentBook.Name, CurrentChapter.Name);
            });
            // Navigates the main region to the view named in the navigation catalog.
            _regionManager.RequestNavigate(_navigationCatalog.MainRegion, _navigationCatalog.MainView);
        }

        /// <summary>
        /// 返回上一个页面
        /// </summary>
        private void Back()
        {
            // Returns to LoginView in the main region.
            _regionManager.RequestNavigate(_navigationCatalog.MainRegion, "LoginView");
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        private static void CloseWindow()
        {
            // Shuts down the whole WPF application, not only this page.
            System.Windows.Application.Current.Shutdown();
        }
    }
}

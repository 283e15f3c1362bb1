/*
 * Decides whether the teacher must pick a textbook before moving on to the classroom choice.
 * ShowBookSelectOrSkipToNextStep asks CatalogClient for teacher info. If any grades come back, it
 * navigates the main region straight to "ChooseClsRoomView". Otherwise it fills Books with the
 * root catalogue and waits for the user. Once SelectedBook is set, BindBook sends its Id through
 * QuadenoClient and navigates to the same view. Both methods drive the same four status properties
 * (IsBackgroundWorking, AnyError, Message, IsWaitUserOperating), and both turn failures into an
 * online log entry and an error message instead of rethrowing.
 */
using MimeNo.MainCore.Common;
using Music.Common.LoginRecord;
using Music.Exceptions;
using Music.HttpClient2;
using Music.HttpClient2.ClassPlan;
using Music.HttpClient2.Classroom;
using Music.HttpClient2.Http;
using Music.HttpClient2.User;
using Music.HttpClient2.Quadeno;
using Music.Logger2;
using Prism.Regions;
using System.Collections.ObjectModel;
using System.Windows;
using Unity;
using WpfFrame;
using WpfFrame.Commands;
using WpfFrame.MessageBox;
using System;
using System.Linq;
using Whiteboard2;
using System.Windows.Controls;
using BaseExtensions;
using System.Threading.Tasks;

namespace MimeNo.MainCore.ViewModel
{
    public class BookSelectViewModel : NotificationObject
    {
        [InjectionConstructor]
        public BookSelectViewModel(IRegionManager regionManager, NavigationCatalog navigationCatalog)
        {
            _regionManager = regionManager;
            _navigationCatalog = navigationCatalog;
            // Shuts down the whole WPF application, not only this screen.
            ExitCommand = new DelegateCommand(() => { Application.Current.Shutdown(); });
        }




        /// <summary>
        /// 后台正在工作
        /// </summary>
        public bool IsBackgroundWorking
        {
            get => _isBackgroundWorking;
            private set
            {
                if (_isBackgroundWorking == value)
                {
                    return;
                }

                _isBackgroundWorking = value;
                OnPropertyChanged(nameof(IsBackgroundWorking));
            }
        }






        /// <summary>
        /// 出错
        /// </summary>
        public bool AnyError
        {
            get => _anyError;
            private set
            {
                if (_anyError == value)
                {
                    return;
                }

                _anyError = value;
                OnPropertyChanged(nameof(AnyError));
            }
        }


        /// <summary>
        /// 消息
        /// </summary>
        public string Message
        {
            get => _message;
            private set
            {
                if (string.Equals(_message, value, StringComparison.Ordinal))
                {
                    return;
                }

                _message = value;
                OnPropertyChanged(nameof(Message));
            }
        }


        /// <summary>
        /// 是否正在等用户进一步人为操作
        /// </summary>
        public bool IsWaitUserOperating
        {
            get => _isWaitUserOperating;
            private set
            {
                if (_isWaitUserOperating == value)
                {
                    return;
                }

                _isWaitUserOperating = value;
                OnPropertyChanged(nameof(IsWaitUserOperating));
            }
        }








        /// <summary>
        /// 所有教材
        /// </summary>
        public ObservableCollection<Catalogue> Books { get; } = new ObservableCollection<Catalogue>();


        /// <summary>
        /// 当前选中的教材
        /// </summary>
        public Catalogue? SelectedBook
        {
            get => _selectedBook;
            set
            {
                // The static object.Equals handles null on either side, so clearing an already
                // empty selection raises nothing.
                if (Equals(_selectedBook, value))
                {
                    return;
                }

                _selectedBook = value;
                // CanBindBook has no backing field and is computed from SelectedBook, so its
                // change must be raised here or bindings keep the old value.
                OnPropertyChanged(nameof(CanBindBook));
                OnPropertyChanged(nameof(SelectedBook));
            }
        }


        /// <summary>
        /// 当前是否已选定了允许绑定的教材
        /// </summary>
        public bool CanBindBook => SelectedBook is not null;


        /// <summary>
        /// 退出应用程序
        /// </summary>
        public DelegateCommand ExitCommand { get; }








        /// <summary>
        /// 查询可以绑定的教材,如果没有，则跳过直接进行下一步；如果有，则显示界面，进行选择。
        /// </summary>
        /// <returns></returns>
        public async Task ShowBookSelectOrSkipToNextStep()
        {
            // Every status flag is reset at the start, so a retry after a failure clears the
            // previous error and message.
            IsWaitUserOperating = false;
            Message = "正在读取数据,请稍后.";
            AnyError = false;
            IsBackgroundWorking = true;

            // Having any grade in the teacher info counts as a textbook already being set up,
            // which takes the early-return path below.
            try
            {
                //先看是否已返回过教师老师信息
                if ((await CatalogClient.Default.GetTeacherInfoAsync()).Grades.Any())
                {
                    Message = string.Empty;
                    IsBackgroundWorking = false;

                    //跳过进行教材选择,直接读教材
                    await Application.Current.Dispatcher.InvokeAsync(() => { _regionManager.RequestNavigate(_navigationCatalog.MainRegion, "ChooseClsRoomView"); });

                    // Returning here skips loading Books. The finally block still runs, but
                    // IsBackgroundWorking is already false, so its setter raises nothing.
                    return;
                }

                //无教师信息再读教材
                this.Books.AddRange(await CatalogClient.Default.GetRootCatalogAsync());

                // IsWaitUserOperating becomes true only after Books has been filled, which tells
                // the view the list is ready for a choice.
                Message = string.Empty;
                IsBackgroundWorking = false;
                IsWaitUserOperating = true;
            }
            catch (Exception ex)
            {
                // IsWaitUserOperating stays false from the reset above, so the view shows the
                // error state rather than the list. The logging task is started but not awaited.
                AnyError = true;
                Message = "数据读取失败,请稍后重试.";
                OnlineLogger.Default.TryAddErrorLogAsync(ex, nameof(MimeNo), Environment.CurrentManagedThreadId).IgnoreCompletion();
            }
            finally
            {
                // Runs on every path, including the early return and the error path, so the busy
                // flag never stays set.
                IsBackgroundWorking = false;
            }
        }


        /// <summary>
        /// 绑定教材
        /// </summary>
        /// <returns></returns>
        public async Task BindBook()
        {
            try
            {
                // Uses the same reset as the loading method, so a second bind attempt clears the
                // earlier failure.
                IsWaitUserOperating = false;
                Message = "正在设置教材版本.";
                AnyError = false;
                IsBackgroundWorking = true;


                // This guards calls made while nothing is selected. The exception is caught below,
                // so the user sees the generic bind-failure message rather than this text.
                if (SelectedBook is null)
                {
                    throw new InvalidOperationException("尚未选定教材.无法进行绑定");
                }

                // The navigation below happens only if this call completes without throwing.
                await QuadenoClient.Default.BindBookAsync(SelectedBook!.Id);


                // RequestNavigate is run through the application dispatcher so the region change
                // happens on the UI thread.
                await Application.Current.Dispatcher.InvokeAsync(() => { _regionManager.RequestNavigate(_navigationCatalog.MainRegion, "ChooseClsRoomView"); });


                // Status is cleared only after navigation has been requested; a failure in either
                // step falls through to the catch instead.
                Message = string.Empty;
                IsBackgroundWorking = false;
                IsWaitUserOperating = true;
            }
            catch (Exception ex)
            {
                AnyError = true;
                Message = "设置教材版本失败,请稍后重试.";
                OnlineLogger.Default.TryAddErrorLogAsync(ex, nameof(MimeNo), Environment.CurrentManagedThreadId).IgnoreCompletion();
            }
            finally
            {
                IsBackgroundWorking = false;
            }
        }







        /// <summary>
        /// Both are injected through the constructor and used only to request navigation in
        /// MainRegion.
        /// </summary>
        private readonly IRegionManager _regionManager;
        private readonly NavigationCatalog _navigationCatalog;


        private bool _isBackgroundWorking;
        private bool _anyError;
        private string _message;
        private bool _isWaitUserOperating;
        private Catalogue? _selectedBook;

    }
}

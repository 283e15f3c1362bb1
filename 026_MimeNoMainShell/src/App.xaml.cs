/*
 * Starts the program on Prism. Before the container builds the shell, it sets the file-upload
 * path, opens the BASS audio device, refuses a second copy of the same executable and stores
 * sign-in data passed on the command line. base.OnStartup then registers the views and shows the
 * Shell that CreateShell resolves. The global exception hooks are attached only after that; an
 * earlier failure is logged online and ends the program.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using BaseExtensions;
using Music.Audio2.SoundPlay;
using Music.Exceptions;
using Music.HttpClient2.File;
using Music.HttpClient2.Sys;
using Music.Logger2;
using MimeNo.ClassTools;
using MimeNo.MainCore.HelpSystem;
using MimeNo.MainCore.View;
using MimeNo.MainCore.ViewModel;
using MimeNo.NumberMusic;
using MimeNo.QuadeNo;
using MimeNo.VideoPlayer;
using MimeNo.MusicalForm.View;
using MimeNo.MusicalForm.ViewModel;
using MimeNo.ReadStaff.ViewModel;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Unity;
using WpfFrame.MessageBox;

namespace MimeNo.MainShell
{
    /// <summary>
    ///     App.xaml 的交互逻辑
    /// </summary>
    public partial class App : PrismApplication
    {
        protected override async void OnStartup(StartupEventArgs e)
        {
            FileClient.Default.UploadUrl = "/assist/file/upload";
            BassNetInitializer.LoadBassLib();
            // Device -1 is BASS's default output device. Library and device are set up before the
            // instance check, so a second copy also does this before it exits.
            BassNetInitializer.InitializeDevice(-1);

            try
            {
                var curProcess = Process.GetCurrentProcess();
                // The program's own executable path, as the other process's MainModule.FileName
                // gives it (the apphost, not the .dll), compared ignoring case.
                var strAppPath = curProcess.MainModule?.FileName;
                // The '.vshost' suffix of the Visual Studio hosting process is stripped so a debug
                // run finds copies under the plain name. A match also needs a different Id and the
                // same executable path, so a same-named program elsewhere does not count.
                var processes = Process.GetProcessesByName(curProcess.ProcessName.Replace(".vshost", ""));
                if (processes.Length > 0 &&
                    processes.FirstOrDefault(p => p.Id != curProcess.Id &&
                                                  string.Equals(strAppPath, p.MainModule?.FileName,
                                                      StringComparison.OrdinalIgnoreCase)) != null)
                {
                    await MessageBoxManager.Default.ShowTextMessageBox("程序已启动.");
                    Shutdown();
                    return;
                }

                // Raises the pool's minimum worker and I/O threads to 35 each, so bursts of
                // concurrent work get threads at once instead of waiting on the pool's gradual
                // thread injection.
                ThreadPool.SetMinThreads(35, 35);

                // Started by the QuadeNo platform, the program gets its callback URL as the
                // argument; the Shell then opens QuadeNoLoginView, which signs in with it.
                if (e.Args.Length > 0)
                    UserData.CurUserData = UserData.FromSchemaUrl(e.Args[0]);

                // Prism runs RegisterTypes, ConfigureViewModelLocator and CreateShell inside this
                // call. CurUserData must already be set, because Shell_Loaded reads it to choose
                // the first view.
                base.OnStartup(e);

                // Attached after base.OnStartup, so exceptions thrown during container setup fall
                // to the catch below rather than to these hooks.
                DispatcherUnhandledException += App_DispatcherUnhandledException;
                TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            }
            catch (Exception ex)
            {
                await OnlineLogger.Default.TryAddErrorLogAsync(ex, "MimeNo",
                    Thread.CurrentThread.ManagedThreadId);
                await MessageBoxManager.Default.ShowTextMessageBox("程序启动错误,即将关闭.");
                Shutdown();
            }
        }

        protected override Window CreateShell()
        {
            // Resolved from the container so Shell's constructor receives the IRegionManager and
            // NavigationCatalog it navigates with.
            return Container.Resolve<Shell>();
        }

        /// <summary>
        /// Every view is registered under the name that NavigationCatalog (or the caller's literal)
        /// navigates with; the feature views of TeachTypeView included.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<LoginView>();
            containerRegistry.RegisterForNavigation<ChangePwdView>();
            containerRegistry.RegisterForNavigation<ChooseClsRoomView>();
            containerRegistry.RegisterForNavigation<MainView>();
            containerRegistry.RegisterForNavigation<TeachTypeView>();
            containerRegistry.RegisterForNavigation<BookSelectView>();
            containerRegistry.RegisterForNavigation<QuadeNoLoginView>();
            containerRegistry.RegisterForNavigation<HelpViewer>();
            containerRegistry.RegisterForNavigation<MimeNo.ImageViewer.ImageViewer>();
            containerRegistry.RegisterForNavigation<ClassTeaching>();
            containerRegistry.RegisterForNavigation<NumberMusicPresent>();
            containerRegistry.RegisterForNavigation<MediaPlayerPresent>();
            // From here on the navigation names are given explicitly. The registrations above use
            // Prism's default, the view's type name.
            containerRegistry.RegisterForNavigation<ReadStaff.View.ReadStaff>("ReadStaffView");
            containerRegistry.RegisterForNavigation<MusicForm>("MusicalFormView");
            containerRegistry.RegisterForNavigation<DrumControl.DrumMachineView>("DrumMachineView");
            containerRegistry.RegisterForNavigation<StaffView.Staff>("Staff");
        }

        protected override void ConfigureViewModelLocator()
        {
            // The base call installs Prism's container-backed view-model factory. The pairs below
            // then bind these views directly, while any view not listed still goes by the naming
            // convention.
            base.ConfigureViewModelLocator();
            ViewModelLocationProvider.Register<LoginView, LoginViewModel>();
            ViewModelLocationProvider.Register<ChangePwdView, ChangePwdViewModel>();
            ViewModelLocationProvider.Register<ChooseClsRoomView, ChooseClsRoomViewModel>();
            ViewModelLocationProvider.Register<MainView, MainViewModel>();
            ViewModelLocationProvider.Register<TeachTypeView, TeachTypeViewModel>();
            ViewModelLocationProvider.Register<ReadStaff.View.ReadStaff, ReadStaffViewModel>();
            ViewModelLocationProvider.Register<MusicForm, MusicFormViewModel>();
        }

        private static async void App_DispatcherUnhandledException(object sender,
            DispatcherUnhandledExceptionEventArgs e)
        {
            // Set before the first await: an async void handler returns to WPF at that await, and
            // Handled must already be true then or WPF treats the exception as unhandled and the
            // program ends.
            e.Handled = true;
            await ExceptionHandler.Default.HandleException(e.Exception);
        }

        private static async void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception; in that case its ToString text is logged
            // under a fixed title.
            var exObj = e.ExceptionObject as Exception;
            var logTask = exObj != null
                ? LogClient.Default.TryAddErrorLogAsync(exObj, Thread.CurrentThread.ManagedThreadId)
                : LogClient.Default.TryAddErrorLogAsync("非Ui线程异常", "无", e.ExceptionObject.ToString(),
                    Thread.CurrentThread.ManagedThreadId);

            // The wait blocks this handler until logging finishes, before the await below returns
            // to a terminating process, so it does not drop the report.
            logTask.Wait();
            // The box is shown only when the runtime is ending the process; otherwise the
            // exception is just logged.
            if (e.IsTerminating)
                await MessageBoxManager.Default.ShowTextMessageBox("程序发生错误，将终止！", string.Empty);
        }

        private static void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // The log call is not awaited and its task is left to finish on its own. SetObserved
            // marks the exception as observed so the runtime does not escalate it.
            LogClient.Default.TryAddErrorLogAsync(e.Exception, Thread.CurrentThread.ManagedThreadId,
                    "由 TaskScheduler_UnobservedTaskException 方法发送错误报告.")
                .IgnoreCompletion();
            e.SetObserved();
        }
    }
}

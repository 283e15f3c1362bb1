/*
 * Shows the help slides for a help resource id received through Prism navigation, and downloads
 * the selected slide. OnNavigatedTo passes the id to LoadHelpResourceAsync. For a new id, that
 * method fetches the list on a worker thread from the support client, caches it per id, fills the
 * bound collection and selects the first item. Selecting an item fires the CurHelpResourceItem
 * change callback, which starts that item's download. The close button deactivates the help
 * region's views, and with KeepAlive false the region then drops this view together with its
 * cache.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Music.Exceptions;
using Music.Async;
using Music.HttpClient2;
using MimeNo.Utilities.Common;
using Prism.Common;
using Prism.Regions;
using Unity;
using WpfFrame;
using Application = System.Windows.Application;
using MessageBox = WpfFrame.MessageBox.MessageBoxManager;

namespace MimeNo.MainCore.HelpSystem
{
    [RegionMemberLifetime(KeepAlive = false)]
    public partial class HelpViewer : UserControl, INavigationAware
    {
        /// <summary>
        /// 缓存判断帮助资源列表
        /// </summary>
        public readonly ConcurrentDictionary<string, List<HelpResourceItem>> CacheDictionary =
            new ConcurrentDictionary<string, List<HelpResourceItem>>();

        private readonly IRegionManager _regionManager;

        private readonly NavigationCatalog _navigationCatalog;

        /// <summary>
        /// Id of the list now shown. LoadHelpResourceAsync compares against it to skip reloading,
        /// and GetHelpResourceItemList reads it as the cache and request key.
        /// </summary>
        public string CurHelpResourceId { get; private set; }

        public static readonly DependencyProperty HelpResourceItemsListProperty =
            DependencyProperty.Register("HelpResourceItemsList", typeof(ObservableCollection<HelpResourceItem>),
                typeof(HelpViewer), new PropertyMetadata(null));

        public ObservableCollection<HelpResourceItem> HelpResourceItemsList
        {
            get { return (ObservableCollection<HelpResourceItem>)GetValue(HelpResourceItemsListProperty); }
            set { SetValue(HelpResourceItemsListProperty, value); }
        }

        public static readonly DependencyProperty CurHelpResourceItemProperty = DependencyProperty.Register(
            "CurHelpResourceItem", typeof(HelpResourceItem), typeof(HelpViewer),
            new PropertyMetadata(null, CurHelpResourceItemPropertyChanged));
        private static async void CurHelpResourceItemPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Only a non-null new value starts a download, so clearing the selection does nothing
            // here. WPF raises this callback only on a real change, so selecting the same item
            // again does not download it again.
            if (e.NewValue is HelpResourceItem helpResourceItem)
            {
                //开始更新这个项目
                try
                {
                    await helpResourceItem.UpdateAsync();
                }
                catch (Exception exception)
                {
                    // Download errors go to the shared handler, because the caller cannot await
                    // this async void callback or catch what it throws.
                    await ExceptionHandler.Default.HandleException(exception);
                }
            }
        }

        public HelpResourceItem CurHelpResourceItem
        {
            get { return (HelpResourceItem)GetValue(CurHelpResourceItemProperty); }
            set { SetValue(CurHelpResourceItemProperty, value); }
        }

        [InjectionConstructor]
        public HelpViewer(IRegionManager regionManager, NavigationCatalog navigationCatalog) : this()
        {
            _regionManager = regionManager;
            _navigationCatalog = navigationCatalog;
        }

        public HelpViewer()
        {
            InitializeComponent();
            HelpResourceItemsList = new ObservableCollection<HelpResourceItem>();
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            //销毁这个对象的界面
            var region = _regionManager.Regions[_navigationCatalog.HelpRegion];
            // Deactivating every view in the help region hides the help panel. The selection is
            // then cleared, so a later navigation that selects the same first item still starts a
            // download.
            foreach (var view in region.Views)
            {
                region.Deactivate(view);
            }

            CurHelpResourceItem = null;
        }

        private async Task LoadHelpResourceAsync(string helpResourceId)
        {
            // CurHelpResourceId is set before the background load starts because
            // GetHelpResourceItemList reads it rather than its parameter.
            if (helpResourceId != CurHelpResourceId)
            {
                HelpResourceItemsList.Clear();
                CurHelpResourceId = helpResourceId;
                //缓存中没有，需要重新加载
                var waitingTip = MessageBox.Default.ShowWaitingMessageBox("正在加载数据，请稍候...", "", false);
                List<HelpResourceItem> helpResourceItemList;
                try
                {
                    helpResourceItemList = await GetHelpResourceItemListAsync(helpResourceId);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    // The exception is rethrown after logging. The finally block still closes the
                    // waiting box, and the catch in OnNavigatedTo reports the error.
                    throw;
                }
                finally
                {
                    MessageBox.Default.CloseMessageBox(waitingTip);
                }
                HelpResourceItemsList.AddRange(helpResourceItemList);
            }

            // This is reached both for a new id whose result is empty and for a repeated id whose
            // list is empty; in either case nothing can be selected.
            if (HelpResourceItemsList.Count == 0)
            {
                throw new ApplicationException("获取帮助资源失败.");
            }

            // Setting the selection starts the first slide's download through the property-changed
            // callback, and the list box then scrolls to that slide.
            CurHelpResourceItem = HelpResourceItemsList.First();

            ListBox.ScrollIntoView(CurHelpResourceItem);
        }

        /// <summary>
        /// 加载帮助资源视图
        /// </summary>
        /// <param name="helpResourceId"></param>
        /// <returns></returns>
        private Task<List<HelpResourceItem>> GetHelpResourceItemListAsync(string helpResourceId)
        {
            // Runs the blocking support-client call on the thread pool, so the UI thread stays
            // responsive while the waiting box shows.
            return Task.Run(() => GetHelpResourceItemList(helpResourceId));
        }

        /// <summary>
        /// 加载帮助资源视图
        /// </summary>
        /// <param name="helpResourceId"></param>
        /// <returns></returns>
        private List<HelpResourceItem> GetHelpResourceItemList(string helpResourceId)
        {
            // A cache hit returns the same list and the same HelpResourceItem objects, each with
            // whatever download state it already has.
            if (!CacheDictionary.TryGetValue(CurHelpResourceId, out var helpResourceItemList))
            {
                var helpResourceAndCount = SupportClient.Default.GetHelpResourceAndCount(CurHelpResourceId);

                // Items are sorted by Index before mapping, so the list order and the first
                // selected slide follow that index.
                helpResourceItemList = helpResourceAndCount.Items.OrderBy(v => v.Index)
                    .Select(v => HelpResourceToHelpResourceItem(v, helpResourceId)).ToList();
                CacheDictionary.AddOrUpdate(CurHelpResourceId, helpResourceItemList, (k, v) => helpResourceItemList);
            }

            return helpResourceItemList;
        }

        private static HelpResourceItem HelpResourceToHelpResourceItem(HelpResource helpResource, string helpResourceId)
        {
            // UseCache is a static setting on the downloader base type, so assigning it here
            // applies to every downloader, not only to this item.
            FileAsyncDownloader.UseCache = true;
            return new HelpResourceItem()
            {
                Index = helpResource.Index,
                Title = helpResource.Title,
                OriginName = helpResource.FileName,
                FileUrl = helpResource.FileUrl,
                SavePath = Utils.CreateAndGetDataDirectory("Help\\" + helpResourceId),
                CorrectMd5 = helpResource.Md5
            };
        }

        /// <summary>
        /// Returning true makes Prism reuse this instance for every help navigation, so the id
        /// check and the cache in LoadHelpResourceAsync carry over from one request to the next.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            var helpResourceId = navigationContext.Parameters["helpResourceId"] as string;
            // A missing, non-string or blank id is ignored, and the current list stays as it is.
            if (helpResourceId != null && !string.IsNullOrWhiteSpace(helpResourceId))
            {
                try
                {
                    await LoadHelpResourceAsync(helpResourceId);
                }
                catch (Exception exception)
                {
                    await ExceptionHandler.Default.HandleException(exception);
                }
            }
        }
    }
}

/*
 * Fetches textbook catalogues, the first-level catalogue and teacher information from the
 * classroom service. GetCatalog keeps each book's catalogue in a static dictionary keyed only by
 * bookId, shared by Default and every other instance whatever their service address, and never
 * evicted or refreshed; the other calls always go to the server. Only GetTeacherInfo sends the
 * token.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Music.Http2;

namespace Music.HttpClient2.Classroom
{
    /// <summary>
    /// 教材目录客户端
    /// </summary>
    public class CatalogClient
    {
        // 缓存
        private static readonly ConcurrentDictionary<string, List<Catalogue>>
            Cache = new ConcurrentDictionary<string, List<Catalogue>>();


        /// <summary>
        /// 服务链接对象
        /// </summary>
        private readonly ServiceUrls _serviceUrls;

        /// <summary>
        /// 令牌盒子
        /// </summary>
        private readonly TokenBox _tokenBox;

        /// <summary>
        /// 默认客户端
        /// </summary>
        public static CatalogClient Default { get; } = new CatalogClient();

        /// <summary>
        /// 初始化类型<see cref="CatalogClient"/>
        /// </summary>
        private CatalogClient() : this(ServiceUrls.Default, TokenBox.Default)
        {
        }

        /// <summary>
        /// 构造
        /// </summary>
        public CatalogClient(ServiceUrls serviceUrls, TokenBox tokenBox)
        {
            _serviceUrls = serviceUrls;
            _tokenBox = tokenBox;
        }


        /// <summary>
        /// 异步获取教材对象
        /// </summary>
        /// <param name="bookId">课本Id</param>
        /// <returns>教材对象</returns>
        public Task<List<Catalogue>> GetCatalogAsync(string bookId)
        {
            return Task.Run(() => GetCatalog(bookId));
        }

        /// <summary>
        /// 获取教材对象
        /// </summary>
        /// <param name="bookId">课本Id</param>
        /// <returns>教材对象</returns>
        public List<Catalogue> GetCatalog(string bookId)
        {
            // A hit returns the cached list instance itself, so a caller that modifies it changes
            // what later callers get. A null bookId makes TryGetValue throw ArgumentNullException.
            if (Cache.TryGetValue(bookId, out var cachedItem))
                return cachedItem;

            var catalog = HttpHelper.HttpGet<List<Catalogue>>(
                _serviceUrls.ServiceAddress + $"/assist/classroom/catalogue/{bookId}"
            );

            // If two threads miss at once, both fetch. TryAdd keeps the first result, while the
            // second caller still returns its own list, which is not cached.
            Cache.TryAdd(bookId, catalog);

            return catalog;
        }

        /// <summary>
        /// 异步获取一级目录
        /// </summary>
        /// <returns>目录列表</returns>
        public Task<List<Catalogue>> GetRootCatalogAsync()
        {
            return Task.Run(GetRootCatalog);
        }

        /// <summary>
        /// 获取一级目录
        /// </summary>
        /// <returns>目录列表</returns>
        public List<Catalogue> GetRootCatalog()
        {
            // Not cached: every call asks the server again.
            return HttpHelper.HttpGet<List<Catalogue>>(
                _serviceUrls.ServiceAddress + "/assist/classroom/catalogue/first"
            );
        }

        /// <summary>
        /// 异步获取教师信息
        /// </summary>
        /// <returns>教师信息</returns>
        public Task<Teacher> GetTeacherInfoAsync()
        {
            return Task.Run(GetTeacherInfo);
        }

        /// <summary>
        /// 获取教师信息
        /// </summary>
        /// <returns>教师信息</returns>
        public Teacher GetTeacherInfo()
        {
            return HttpHelper.HttpGet<Teacher>(
                _serviceUrls.ServiceAddress + "/assist/classroom/teacher",
                _tokenBox.Token
            );
        }
    }
}

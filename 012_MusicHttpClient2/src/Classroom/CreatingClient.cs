/*
 * Queries the classroom service for external resources: the tree of grades, volumes and units, and
 * a file list that can be narrowed by up to five optional filters. Neither request sends the
 * token; the token box is only stored. The Async variants run the blocking calls on the thread
 * pool, and Default is built from ServiceUrls.Default and TokenBox.Default.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using Music.Http2;
using Music.HttpClient2;

namespace Music.HttpClient2.Classroom
{
    /// <summary>
    /// 同步课堂外部资源
    /// </summary>
    public class CreatingClient
    {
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
        public static CreatingClient Default { get; } = new CreatingClient();

        /// <summary>
        /// 初始化<see cref="CreatingClient"/>
        /// </summary>
        private CreatingClient() : this(ServiceUrls.Default, TokenBox.Default)
        {
        }

        /// <summary>
        /// 构造
        /// </summary>
        public CreatingClient(ServiceUrls serviceUrls, TokenBox tokenBox)
        {
            _serviceUrls = serviceUrls;
            _tokenBox = tokenBox;
        }

        /// <summary>
        /// 异步获取第三方资源对象集合
        /// </summary>
        /// <returns>第三方资源对象集合</returns>
        public Task<List<CreatingBasicInfo>> GetCreatingBasicInfoListAsync()
        {
            return Task.Run(GetCreatingBasicInfoList);
        }

        /// <summary>
        /// 获取第三方资源对象集合
        /// </summary>
        /// <returns>第三方资源对象集合</returns>
        public List<CreatingBasicInfo> GetCreatingBasicInfoList()
        {
            // Returns the tree described by CreatingBasicInfo: grades holding volumes, and volumes
            // holding unit names.
            return HttpHelper.HttpGet<List<CreatingBasicInfo>>(_serviceUrls.ServiceAddress + "/assist/classroom/creating/basic");
        }

        /// <summary>
        /// 异步获取第三方资源对象集合
        /// </summary>
        /// <param name="createType">类型</param>
        /// <param name="grade">年级</param>
        /// <param name="unit">单元</param>
        /// <param name="volume">册别</param>
        /// <param name="fileName">资源名称</param>
        /// <returns>第三方资源对象集合</returns>
        public Task<List<CreatingFileInfo>> GetCreatingFileInfoListAsync(string createType = "", string grade = "", string unit = "", string volume = "", string fileName = "")
        {
            // The defaults are empty strings, which GetCreatingFileInfoList treats as no filter.
            return Task.Run(() => GetCreatingFileInfoList(createType, grade, unit, volume, fileName));
        }

        /// <summary>
        /// 获取第三方资源对象集合
        /// </summary>
        /// <param name="createType">类型</param>
        /// <param name="grade">年级</param>
        /// <param name="unit">单元</param>
        /// <param name="volume">册别</param>
        /// <param name="fileName">资源名称</param>
        /// <returns>第三方资源对象集合</returns>
        public List<CreatingFileInfo> GetCreatingFileInfoList(string createType = "", string grade = "", string unit = "", string volume = "", string fileName = "")
        {
            var url = _serviceUrls.ServiceAddress + "/assist/classroom/creating";

            // Filters are collected here, each under the same key name as its parameter, and only
            // non-blank ones are added.
            var parameters = new NameValueCollection();
            // IsNullOrWhiteSpace drops null, empty and whitespace-only values alike; a call with
            // grade "3" and every other filter left at its default adds exactly one pair, grade=3.
            if (!string.IsNullOrWhiteSpace(createType))
            {
                parameters.Add("createType", createType);
            }

            if (!string.IsNullOrWhiteSpace(grade))
            {
                parameters.Add("grade", grade);
            }

            if (!string.IsNullOrWhiteSpace(unit))
            {
                parameters.Add("unit", unit);
            }

            if (!string.IsNullOrWhiteSpace(volume))
            {
                parameters.Add("volume", volume);
            }

            if (!string.IsNullOrWhiteSpace(fileName))
            {
                parameters.Add("fileName", fileName);
            }


            // When no filter was added, the overload without a collection is used, so an all-blank
            // call requests the bare /assist/classroom/creating URL.
            if (parameters.Count > 0)
            {
                return HttpHelper.HttpGet<List<CreatingFileInfo>>(url, parameters);
            }
            else
            {
                return HttpHelper.HttpGet<List<CreatingFileInfo>>(url);
            }
        }
    }
}

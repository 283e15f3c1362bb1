/*
 * Keeps the signed-in user's login, password, token, offline flag and level in one process-wide
 * instance, reached through Default and created on first use under a lock. Dispose leaves that
 * instance in place and nulls or clears all five properties, so the same object then reads as
 * signed out.
 */
using System;

namespace MimeNo.Utilities.Model
{
    /// <summary>
    /// 当前登录的用户
    /// </summary>
    public class User : IDisposable
    {
        private static User _instance;
        private static readonly object LockSyncObj = new object();

        /// <summary>
        /// 登录名
        /// </summary>
        public string Login { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// 登录后服务端返回的令牌
        /// </summary>
        public string LoginToken { get; set; }

        /// <summary>
        /// 本地(离线)用户:资源取自本地数据目录
        /// </summary>
        public bool IsLocal { get; set; }

        /// <summary>
        /// 会员等级,也是本地数据的根目录名
        /// </summary>
        public string Level { get; set; }

        public static User Default
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }

                // The second null check inside the lock is needed because another thread may have
                // created the instance between the first check and taking the lock; without it two
                // instances could exist.
                lock (LockSyncObj)
                {
                    if (_instance == null)
                    {
                        _instance = new User();
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// 退出时清除登录信息
        /// </summary>
        public void Dispose()
        {
            Login = null;
            Password = null;
            LoginToken = null;
            IsLocal = false;
            Level = null;
        }
    }
}

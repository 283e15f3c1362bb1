/*
 * Holds the server host and port, loaded from appSettings when present, and builds the http base
 * addresses that every client prefixes to its paths.
 */
using System;
using System.Configuration;

namespace Music.HttpClient2
{
    public class ServiceUrls
    {
        /// <summary>
        /// Starts at 80 and changes only through the setter, which accepts 1024 to 65535. A missing
        /// or unparsable setting leaves it at 80.
        /// </summary>
        private int _serverHttpPort = 80;

        public static ServiceUrls Default { get; } = new ServiceUrls();
        /// <summary>
        /// 服务器地址与端口取自程序设置(appSettings 的 ServerIpOrName 与 ServerHttpPort)
        /// </summary>
        public ServiceUrls()
        {
            var settings = ConfigurationManager.AppSettings;
            if (!string.IsNullOrWhiteSpace(settings["ServerIpOrName"])) ServerIpOrName = settings["ServerIpOrName"];
            // A configured port outside 1024–65535 makes the setter throw here. For Default, which
            // is created in a static initializer, that surfaces as a TypeInitializationException.
            if (int.TryParse(settings["ServerHttpPort"], out var port)) ServerHttpPort = port;
        }
        public int ServerHttpPort
        {
            get { return _serverHttpPort; }
            set
            {
                if (value < 1024 || value > 65535)
                {
                    throw new ArgumentOutOfRangeException("ServerHttpPort", "端口范围为1024至65535");
                }
                _serverHttpPort = value;
            }
        }

        public string ServiceAddress
        {
            get { return string.Format("http://{0}:{1}", ServerIpOrName, ServerHttpPort); }
        }

        public string TestServiceAddress
        {
            get { return string.Format("http://{0}:{1}/test", ServerIpOrName, ServerHttpPort); }
        }

        /// <summary>
        /// 服务器地址
        /// </summary>
        public string ServerIpOrName { get; set; } = "203.0.113.10";
    }
}

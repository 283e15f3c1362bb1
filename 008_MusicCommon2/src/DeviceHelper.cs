/*
 * Builds a machine identifier from WMI hardware data and the host name. GetDeviceId joins the
 * processor's ProcessorId, the first disk drive's PNPDeviceID and the first IP-enabled adapter's
 * MAC address, then passes the UTF-8 bytes of that string to Md5.GetMd5. The three lookups share
 * no state and can run in any order. The order in which their results are joined still matters,
 * because any change to the joined string changes the value passed to the hash.
 */
using System;
using System.Management;
using System.Text;
using BaseExtensions;

namespace Music.Common2
{
    public static class DeviceHelper
    {
        /// <summary>
        /// 获取CPU信息
        /// </summary>
        /// <returns></returns>
        private static string GetCpuSerialNumber()
        {
            // Stays empty if WMI reports no Win32_Processor instance.
            string serialNumber = string.Empty;
            using (var managementClass = new ManagementClass("Win32_Processor"))
            using (var managementObjects = managementClass.GetInstances())
            {
                foreach (var managementObject in managementObjects)
                {
                    //unique Id
                    serialNumber = managementObject["ProcessorId"].ToString();
                    // Only the first processor is read, so a multi-socket machine yields one
                    // ProcessorId.
                    break;
                }
            }
            return serialNumber;
        }

        /// <summary>
        /// 获取硬盘Id
        /// </summary>
        /// <returns></returns>
        private static string GetDiskSerialNumber()
        {
            var manageObjectSearcher = new ManagementObjectSearcher();

            // An empty condition selects every drive, and only PNPDeviceID and Signature are
            // fetched.
            manageObjectSearcher.Query = new SelectQuery("Win32_DiskDrive", "", new string[] { "PNPDeviceID", "Signature" });
            using (var moReturn = manageObjectSearcher.Get())
            using (var enumerator = moReturn.GetEnumerator())
            {
                // Only the first drive returned is used.
                enumerator.MoveNext();

                ManagementObject mo = (ManagementObject)enumerator.Current;

                string serialNumber = mo.Properties["PNPDeviceID"].Value.ToString().Trim();
                return serialNumber;
            }
        }

        /// <summary>
        /// 获取MAC地址
        /// </summary>
        /// <returns></returns>
        private static string GetMacAddressNumber()
        {
            string serialNumber = string.Empty;

            using (var managementClass = new ManagementClass("Win32_NetworkAdapterConfiguration"))
            using (var managementObjects = managementClass.GetInstances())
            {
                foreach (var managementObject in managementObjects)
                {
                    if ((bool)managementObject["IPEnabled"])
                    {
                        // The value keeps a trailing space, and that space becomes part of the
                        // hashed string.
                        serialNumber = serialNumber + managementObject["MacAddress"] + " ";
                        // Stops at the first IP-enabled adapter. The result is empty if none is
                        // enabled.
                        break;
                    }
                }
            }

            return serialNumber;
        }

        /// <summary>
        /// 获取计算机名
        /// </summary>
        /// <returns></returns>
        public static string GetComputerName()
        {
            return System.Environment.MachineName;
        }

        /// <summary>
        /// 获取设备Id
        /// </summary>
        /// <returns></returns>
        public static string GetDeviceId()
        {
            // Concatenates CPU, disk and MAC values in that order with no separator.
            return Md5.GetMd5(Encoding.UTF8.GetBytes(GetCpuSerialNumber() + GetDiskSerialNumber() + GetMacAddressNumber()));
        }
    }
}

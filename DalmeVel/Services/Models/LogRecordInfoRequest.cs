namespace DalmeVel.Services.Models
{
    using System.Collections.Generic;
    using DalmeVel.Models;
    using DalmeVel.Utilities;

    /// <summary>
    /// 上传日志接口请求响应。
    /// </summary>
    public class LogRecordInfoRequest
    {
        /// <summary>
        /// 硬件设备。
        /// </summary>
        public Device device { get; set; }

        /// <summary>
        /// 日志集合
        /// </summary>
        public List<LogRecord> logs { get; set; }
    }

    /// <summary>
    /// 硬件设备。
    /// </summary>
    public class Device
    {
        #region Constructors

        private static readonly object LockHelper = new object();

        /// <summary>
        /// volatile keeps other threads from seeing a partly built Device through the unlocked
        /// first check.
        /// </summary>
        private static volatile Device instance = null;

        /// <summary>
        /// Prevents a default instance of the Device class from being created.
        /// </summary>
        private Device()
        {
            // All fields are read once when first created; later changes to local version or
            // hardware are not picked up.
            this.appVersion = AppData.LocalVersion;
            this.browser = ComputerInformationHelper.GetDefaultWebBrowser();
            this.cpu = ComputerInformationHelper.GetCpuName();
            // deviceId and mac both take the MAC address, so they always start out equal.
            this.deviceId = ComputerInformationHelper.GetMacAddress();
            this.mac = ComputerInformationHelper.GetMacAddress();
            this.memory = ComputerInformationHelper.GetTotalPhysicalMemory();
            this.osVersion = ComputerInformationHelper.GetSystemType();
            this.resolution = ComputerInformationHelper.GetSystemResolution();
        }

        /// <summary>
        /// 实例化Device类。
        /// </summary>
        public static Device Instance
        {
            get
            {
                // Double-checked locking: the outer check avoids the lock after creation, the
                // inner one stops two threads both creating an instance.
                if (instance == null)
                {
                    lock (LockHelper)
                    {
                        if (instance == null)
                        {
                            instance = new Device();
                        }
                    }
                }

                return instance;
            }
        }
        #endregion
        /// <summary>
        /// 应用版本
        /// </summary>
        public string appVersion { get; set; }

        /// <summary>
        /// 浏览器
        /// </summary>
        public string browser { get; set; }

        /// <summary>
        /// 手机品牌
        /// </summary>
        public string brand { get; set; }

        /// <summary>
        /// 手机型号
        /// </summary>
        public string model { get; set; }

        /// <summary>
        /// 手机硬件
        /// </summary>
        public string cpu { get; set; }

        /// <summary>
        /// 手机设备标识
        /// </summary>
        public string deviceId { get; set; }

        /// <summary>
        /// MAC地址
        /// </summary>
        public string mac { get; set; }

        /// <summary>
        /// 内存
        /// </summary>
        public string memory { get; set; }

        /// <summary>
        /// 操作系统版本
        /// </summary>
        public string osVersion { get; set; }

        /// <summary>
        /// 屏幕分辨率
        /// </summary>
        public string resolution { get; set; }
    }
}

using DalmeVel.Utilities;
using System.Collections;

namespace Common
{
    /// <summary>
    /// 系统信息
    /// </summary>
    public class SystemInfo : ISystemInfo
    {

        /// <summary>
        /// 版本文本信息
        /// </summary>
        public string VersionText { get; set; }

        /// <summary>
        /// 产品类型
        /// </summary>
        public ProductType ProductType
        {
            // Defaults to ProductType.Program.
            get => productType; set
            {
                productType = value;

            }
        }
        /// <summary>
        /// 产品类型
        /// </summary>
        private ProductType productType = ProductType.Program;

        /// <summary>
        /// 获取或设置运行模式
        /// </summary>
        public Mode RunMode { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        public string ProductName
        {
            get => productName; set
            {
                productName = value;
            }
        }
        /// <summary>
        /// 产品名称
        /// </summary>
        private string productName = "（示例财税助手）";

        /// <summary>
        /// The interface reads and writes the public RunEnvironment: its TEST (测试环境) is Testing,
        /// every other environment PROD.
        /// </summary>
        DalmeVel.Utilities.RunEnvironment ISystemInfo.RunEnvironment
        {
            get => RunEnvironment == RunEnvironment.TEST ? DalmeVel.Utilities.RunEnvironment.Testing : DalmeVel.Utilities.RunEnvironment.PROD;
            set => RunEnvironment = value == DalmeVel.Utilities.RunEnvironment.Testing ? RunEnvironment.TEST : RunEnvironment.PROD;
        }

        /// <summary>
        /// 运行环境
        /// </summary>
        public RunEnvironment RunEnvironment { get; set; }

        /// <summary>
        /// 客户端版本
        /// </summary>
        public string LocalVersion { get; set; }

        /// <summary>
        /// Tab控件类型
        /// </summary>
        public TabControlType TabControlType { get; set; }

        /// <summary>
        /// 系统模块加载
        /// </summary>
        public ArrayList LoadDllName
        {
            // Defaults to a list that loads only SelbeVan.dll.
            get => loadDllName; set
            {
                loadDllName = value;

            }
        }
        /// <summary>
        /// 系统模块加载
        /// </summary>
        private ArrayList loadDllName = new ArrayList { "SelbeVan.dll" };

        /// <summary>
        /// 无Tab控件高度
        /// </summary>
        public double NoTabHeight
        {
            get => noTabHeight; set
            {
                noTabHeight = value;

            }
        }
        /// <summary>
        /// 无Tab控件高度
        /// </summary>
        private double noTabHeight = 0;

        /// <summary>
        /// 允许用户自定义
        /// </summary>
        public bool UserDefinition { get; set; }

        /// <summary>
        /// 窗口宽度
        /// </summary>
        public double WindowsWidth { get => _windowsWidth; set => _windowsWidth = value; }

        /// <summary>
        /// 窗口宽度
        /// </summary>
        private double _windowsWidth = 1366;
    }
}

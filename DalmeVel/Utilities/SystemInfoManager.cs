using System.Collections;

namespace DalmeVel.Utilities
{
    /// <summary>
    /// 系统信息管理：程序启动时设置当前产品的系统信息。
    /// </summary>
    public static class SystemInfoManager
    {
        public static ISystemInfo systemInfo;
    }

    /// <summary>
    /// 系统信息接口。
    /// </summary>
    public interface ISystemInfo
    {
        ProductType ProductType { get; set; }

        Mode RunMode { get; set; }

        RunEnvironment RunEnvironment { get; set; }

        TabControlType TabControlType { get; set; }

        ArrayList LoadDllName { get; set; }

        double NoTabHeight { get; set; }

        bool UserDefinition { get; set; }

        double WindowsWidth { get; set; }
    }

    /// <summary>
    /// 产品类型。
    /// </summary>
    public enum ProductType
    {
        Program,
        Login,
        Gray,
        Cszssc,
        AdviserProduct,
        ClientProduct,
        DorisProduct
    }

    /// <summary>
    /// 运行模式。
    /// </summary>
    public enum Mode
    {
        WindowMode,
        TrayMode
    }

    /// <summary>
    /// 运行环境。
    /// </summary>
    public enum RunEnvironment
    {
        PROD,
        Testing
    }

    /// <summary>
    /// Tab控件类型。
    /// </summary>
    public enum TabControlType
    {
        DefaultTab,
        DefinedTab
    }
}

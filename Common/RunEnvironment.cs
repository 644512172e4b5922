namespace Common
{
    /// <summary>
    /// 运行环境标识
    /// </summary>
    public enum RunEnvironment
    {
        /// <summary>
        /// 开发环境
        /// </summary>
        DEV,

        /// <summary>
        /// demo环境  obnelix-demo
        /// </summary>
        DEMO,


        /// <summary>
        /// pre 环境   obnelix-pre
        /// </summary>
        PRE,


        /// <summary>
        /// 测试环境   obnelix-test
        /// </summary>
        TEST,

        /// <summary>
        /// 税控设备测试环境
        /// </summary>
        TESTB,

        /// <summary>
        /// 生产环境
        /// </summary>
        PROD
    }
}

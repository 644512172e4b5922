namespace GallaTix.Commons
{
    /// <summary>
    /// code:运行环境
    /// </summary>
    public enum RunEnvironment : int
    {
        /// <summary>
        /// 开发环境
        /// </summary>
        DEV = 0,

        /// <summary>
        /// 演示环境
        /// </summary>
        DEMO,

        /// <summary>
        /// 发布环境
        /// </summary>     
        PRE,
        
        /// <summary>
        /// 测试环境
        /// </summary> 
        TEST,

        /// <summary>
        /// 测试大厅
        /// </summary> 
        TESTB,

        /// <summary>
        /// 线上环境
        /// </summary>
        PROD,
    }
}

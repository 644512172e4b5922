namespace Common
{
    /// <summary>
    /// 提取方式
    /// </summary>
    enum ExtractType
    {
        /// <summary>
        /// Explicit values 0 and 1; ReadDataBase is default(ExtractType).
        /// </summary>
        ReadDataBase = 0,
        ReadSkp = 1
    }
}

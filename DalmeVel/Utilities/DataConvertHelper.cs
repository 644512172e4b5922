namespace DalmeVel.Utilities
{
    /// <summary>
    /// 数据格式转换类。
    /// </summary>
    public static class DataConvertHelper
    {
        /// <summary>
        /// 金额文本格式化为两位小数，不是数字时原样返回。
        /// </summary>
        public static string ConvertToDouble(string value)
        {
            return double.TryParse(value, out double result) ? result.ToString("0.00") : value;
        }
    }
}

namespace DalmeVel.Services.Models
{
    /// <summary>
    /// 科目超过80%提示处理
    /// </summary>
    public class KmCsYeResponse : ResponseBase
    {
        /// <summary>
        /// 数据。
        /// </summary>
        public Data data { get; set; }

        /// <summary>
        /// 提示数据。
        /// </summary>
        public class Data
        {
            /// <summary>
            /// 提示信息。
            /// </summary>
            public string Msg { get; set; }
        }
    }
}

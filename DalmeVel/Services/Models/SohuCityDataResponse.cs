namespace DalmeVel.Services.Models
{
    /// <summary>
    /// 搜狐IP接口返回的城市信息。
    /// </summary>
    public class SohuCityDataResponse
    {
        /// <summary>
        /// 城市名称。
        /// </summary>
        public string cname { get; set; }
    }
}

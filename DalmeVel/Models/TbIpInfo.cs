namespace DalmeVel.Models
{
    /// <summary>
    /// IP信息。
    /// </summary>
    public class TbIpInfo
    {
    }
}

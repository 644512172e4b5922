namespace DalmeVel.Models
{
    /// <summary>
    /// 往来单位余额。
    /// </summary>
    public class Wldwye
    {
    }
}

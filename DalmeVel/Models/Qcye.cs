namespace DalmeVel.Models
{
    /// <summary>
    /// 期初余额。
    /// </summary>
    public class Qcye
    {
    }
}

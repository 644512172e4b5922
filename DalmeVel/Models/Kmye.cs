namespace DalmeVel.Models
{
    /// <summary>
    /// 科目余额。
    /// </summary>
    public class Kmye
    {
    }
}

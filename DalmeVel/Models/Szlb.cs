namespace DalmeVel.Models
{
    /// <summary>
    /// 申报初始余额项目。
    /// </summary>
    public class Szlb
    {
    }
}

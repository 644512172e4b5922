namespace DalmeVel.Models
{
    /// <summary>
    /// 申报初始余额税务类别。
    /// </summary>
    public class Swlb
    {
    }
}

namespace DalmeVel.Models
{
    /// <summary>
    /// 往来单位。
    /// </summary>
    public class SAPWldw
    {
    }
}

namespace DalmeVel.Models
{
    /// <summary>
    /// 票据信息。
    /// </summary>
    public class Pjxxye
    {
    }
}

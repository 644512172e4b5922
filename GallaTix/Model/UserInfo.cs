using DalmeVel.Models;

namespace GallaTix.Model
{
    /// <summary>
    /// 用户信息：客户端Ftsp.db中users表的一行，即DalmeVel的User。
    /// </summary>
    public class UserInfo : User
    {
    }
}

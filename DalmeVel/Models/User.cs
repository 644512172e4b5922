using System;

namespace DalmeVel.Models
{
    /// <summary>
    /// 本地保存的登录用户。IsRememberPassword为"0"表示记住密码。
    /// </summary>
    public class User
    {
        public string ID { get; set; }
        public string LoginName { get; set; }
        public string Password { get; set; }
        public DateTime LastDate { get; set; }
        public string IsRememberPassword { get; set; }
        public string IsFirstExtraction { get; set; }
        public string IsInstalledInvoiceExtraction { get; set; }
    }
}
